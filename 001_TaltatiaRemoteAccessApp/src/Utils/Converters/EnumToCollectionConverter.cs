/*
 * Ignores which enum member is bound and returns every value of that enum type with its display
 * name, as produced by EnumExtensions, for use as an item list; one-way only.
 */
using System.Globalization;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(Enum), typeof(IEnumerable<Tuple<object, string>>))]
    internal class EnumToCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return EnumExtensions.GetAllValuesAndDisplayNames(value.GetType());
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from IEnumerable to {typeof(Enum).Name} is not supported.");
        }
    }
}
