/*
 * Preset for an editing dialog: neutral type, no window buttons, and Cancel and Save dialog
 * buttons combined as flags. The buttons sit on the right and the window has a fixed size.
 */
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    internal class Edit : IDialogType
    {
        public static WindowControls WindowControls { get; } = WindowControls.None;
        public static DialogType DialogType { get; } = DialogType.NEUTRAL;
        public static DialogControls DialogControls { get; } = DialogControls.Cancel | DialogControls.Save;
        public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Right;
        public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;
    }
}
