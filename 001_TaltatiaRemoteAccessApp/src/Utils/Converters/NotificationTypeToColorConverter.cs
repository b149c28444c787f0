/*
 * Selects a notification brush from the application resources by combining the notification type
 * with the element part named by the string parameter. The parameter is checked against a fixed
 * list of part names before the lookup, and the notification type supplies the middle of the
 * resource key. Conversion back is not supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(NotificationType), typeof(Brush))]
    internal class NotificationTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            NotificationType enumEntry;
            if (value is NotificationType)
            {
                enumEntry = (NotificationType)value;
            }
            else
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(NotificationType).Name}", nameof(value));
            }

            // The parameter names the part being colored and must be a string; a non-string, such
            // as a boxed number, is rejected just like null.
            var type = parameter as string;
            if (type == null)
            {
                throw new ArgumentException($"Internal error: Parameter has to be of type {typeof(string).Name}", nameof(parameter));
            }

            if (!IsValidType(type))
            {
                throw new ArgumentException($"Internal error: Parameter has invalid value of {type}.", nameof(parameter));
            }

            // Key example: ERROR with the parameter "Border" looks up
            // "BrushNotificationErrorBorder"; FindResource throws if that key is missing.
            return enumEntry switch
            {
                NotificationType.INFO => System.Windows.Application.Current.FindResource($"BrushNotificationInfo{type}"),
                NotificationType.ERROR => System.Windows.Application.Current.FindResource($"BrushNotificationError{type}"),
                NotificationType.WARNING => System.Windows.Application.Current.FindResource($"BrushNotificationWarning{type}"),
                _ => throw new NotImplementedException($"Internal error: {nameof(NotificationType)} value {enumEntry} is not implemented."),
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from {nameof(Brush)} to {typeof(NotificationType).Name} is not supported.");
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "border" is rejected; each allowed name needs
        /// a brush under each of the three type prefixes.
        /// </summary>
        private static bool IsValidType(string type)
        {
            return type == "Foreground"
                || type == "Background"
                || type == "Border"
                || type == "ButtonNormal"
                || type == "ButtonHighlighted";
        }
    }
}
