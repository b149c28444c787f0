/*
 * Maps DialogButtonsPosition to the HorizontalAlignment of the same name so that dialog buttons
 * line up left, center or right; one-way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Utils.Converters
{
    [ValueConversion(typeof(DialogButtonsPosition), typeof(HorizontalAlignment))]
    internal class ModalControlsPositionToAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            DialogButtonsPosition enumEntry;
            // Input that is not a DialogButtonsPosition, including null, throws.
            if (value is DialogButtonsPosition)
            {
                enumEntry = (DialogButtonsPosition)value;
            }
            else
            {
                throw new ArgumentException($"Internal error: Value has to be of type {typeof(DialogButtonsPosition).Name}.");
            }

            // Each of the three members maps one to one, e.g. Center gives
            // HorizontalAlignment.Center; a value outside them, such as a cast integer, throws
            // instead of falling back to a default.
            return enumEntry switch
            {
                DialogButtonsPosition.Left => HorizontalAlignment.Left,
                DialogButtonsPosition.Center => HorizontalAlignment.Center,
                DialogButtonsPosition.Right => HorizontalAlignment.Right,
                _ => throw new ArgumentException($"Internal error: Value {enumEntry} is not defined in type {nameof(DialogButtonsPosition)}"),
            };
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"Internal error: Converting from {typeof(HorizontalAlignment).Name} to {nameof(DialogButtonsPosition)} is not supported.");
        }
    }
}
