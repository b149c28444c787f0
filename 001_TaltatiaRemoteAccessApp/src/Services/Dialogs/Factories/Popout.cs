/*
 * Preset for a stand-alone pop-out window: neutral type and no dialog buttons. The window can be
 * resized and has close, maximize, minimize, pop-in and redraw controls, combined as flags.
 */
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    internal class Popout : IDialogType
    {
        public static DialogType DialogType { get; } = DialogType.NEUTRAL;
        public static WindowControls WindowControls { get; } = WindowControls.Close | WindowControls.Maximize | WindowControls.Minimize | WindowControls.Popin | WindowControls.Redraw;
        public static DialogControls DialogControls { get; } = DialogControls.None;
        public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Right;
        public static ResizeMode ResizeMode { get; } = ResizeMode.CanResize;
    }
}
