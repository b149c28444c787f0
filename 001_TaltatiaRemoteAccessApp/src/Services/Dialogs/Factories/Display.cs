/*
 * Preset for a display-only dialog: neutral type, a close button on the window, no dialog buttons,
 * a right-aligned button area and a window that cannot be resized.
 */
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    internal class Display : IDialogType
    {
        public static WindowControls WindowControls { get; } = WindowControls.Close;
        public static DialogType DialogType { get; } = DialogType.NEUTRAL;
        public static DialogControls DialogControls { get; } = DialogControls.None;
        public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Right;
        public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;
    }
}
