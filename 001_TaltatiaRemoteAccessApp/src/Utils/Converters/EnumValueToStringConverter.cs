/*
 * Turns an enum value into its display name by searching all values of its type, as returned by
 * EnumExtensions, for an equal one; one-way only.
 */
using System.Globalization;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    internal class EnumValueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            var allValuesWithDisplayNames = EnumExtensions.GetAllValuesAndDisplayNames(value.GetType());
            var text = allValuesWithDisplayNames?.FirstOrDefault(t => t.Item1.Equals(value))?.Item2;

            // When the list is null or holds no equal value, the literal text "null" is shown.
            return text ?? "null";
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from {typeof(string).Name} to {typeof(Enum).Name} is not supported.");
        }
    }
}
