/*
 * WPF value converter that turns a bool into Visibility: true shows the element and false
 * collapses it, removing it from layout, while the parameter "invert" swaps the two. Conversion
 * back is not supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    internal class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            bool result;
            if (value is bool)
            {
                result = (bool)value;
            }
            else
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(bool).Name}");
            }

            // The parameter is compared after lowercasing, so "Invert" also inverts; a null or any
            // other parameter gives the normal mapping.
            var parameterString = parameter?.ToString()?.ToLower() ?? string.Empty;

            if (parameterString == "invert")
            {
                return result ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from {typeof(Visibility).Name} to {typeof(bool).Name} is not supported.");
        }
    }
}
