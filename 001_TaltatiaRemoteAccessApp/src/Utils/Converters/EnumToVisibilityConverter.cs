/*
 * Shows an element only when the bound enum value equals the enum passed as parameter, and
 * collapses it otherwise. One-way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(Enum), typeof(Visibility))]
    internal class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            var enumValue = value as Enum;
            if (!(value is Enum))
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(Enum).Name}.");
            }

            var enumParameter = parameter as Enum;
            // The parameter must be an actual enum instance, such as one given through x:Static; a
            // plain string from markup is rejected here.
            if (enumParameter == null)
            {
                throw new ArgumentException($"Internal error: Parameter has to be of type {typeof(Enum).Name}.");
            }

            // Enum.Equals also compares types, so members of different enums with the same number
            // are not equal.
            return enumValue.Equals(enumParameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from Visibility to {typeof(Enum).Name} is not supported.");
        }
    }
}
