/*
 * Picks the accent brush for a dialog by mapping each DialogType to a fixed resource key looked up
 * in the application's resources; only the forward direction is supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(DialogType), typeof(Brush))]
    internal class DialogTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            DialogType enumEntry;
            // Any other value, including null, is rejected before the lookup.
            if (value is DialogType)
            {
                enumEntry = (DialogType)value;
            }
            else
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(DialogType).Name}");
            }

            // Values outside the four mapped members, such as an integer cast to DialogType,
            // throw; FindResource itself throws if a key is absent from the application resources.
            return enumEntry switch
            {
                DialogType.NEUTRAL => System.Windows.Application.Current.FindResource("BrushDialogNeutralAccent"),
                DialogType.INFO => System.Windows.Application.Current.FindResource("BrushDialogInfoAccent"),
                DialogType.ERROR => System.Windows.Application.Current.FindResource("BrushDialogErrorAccent"),
                DialogType.WARNING => System.Windows.Application.Current.FindResource("BrushDialogWarningAccent"),
                _ => throw new NotImplementedException($"Internal error: {nameof(DialogType)} value {enumEntry} is not implemented."),
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from {nameof(Brush)} to {typeof(DialogType).Name} is not supported.");
        }
    }
}
