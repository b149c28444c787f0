/*
 * Negates a bound bool, one way only; anything that is not a bool, null included, throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    internal class InverseBooleanConverter : IValueConverter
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
                throw new ArgumentException("Internal error: Value has to be of type bool.");
            }

            // The result is returned boxed, e.g. true binds as false, so a property can follow the
            // opposite of a flag.
            return !result;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: {nameof(InverseBooleanConverter)}.{nameof(ConvertBack)} is not supported.");
        }
    }
}
