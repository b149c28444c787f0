/*
 * Shows an element when the bound flags value contains every bit of the enum passed as parameter,
 * and collapses it otherwise; one-way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(Enum), typeof(Visibility))]
    internal class FlagsEnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            var enumValue = value as Enum;
            if (!(value is Enum))
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(Enum).Name}.");
            }

            var enumParameter = parameter as Enum;
            if (enumParameter == null)
            {
                throw new ArgumentException($"Internal error: Parameter has to be of type {typeof(Enum).Name}.");
            }

            // HasFlag tests (value & parameter) == parameter: for value 6 (0b110), parameter 2
            // gives Visible and 1 gives Collapsed; a zero parameter always gives Visible, and
            // enums of different types make HasFlag throw.
            return enumValue.HasFlag(enumParameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from Visibility to {typeof(Enum).Name} is not supported.");
        }
    }
}
