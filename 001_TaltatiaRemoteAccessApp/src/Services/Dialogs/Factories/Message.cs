/*
 * Presets for message dialogs. All of them use no window buttons, centred dialog buttons and a
 * fixed window size. The outer values match Info exactly. Error differs only by its ERROR type,
 * and Confirm keeps the INFO type but offers Cancel and Confirm instead of a single OK.
 */
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    internal class Message : IDialogType
    {
        public static WindowControls WindowControls { get; } = WindowControls.None;
        public static DialogType DialogType { get; } = DialogType.INFO;
        public static DialogControls DialogControls { get; } = DialogControls.OK;
        public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Center;
        public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;

        /// <summary>
        /// Holds the same values as the outer class, so reading Message or Message.Info gives
        /// identical settings.
        /// </summary>
        internal static class Info
        {
            public static WindowControls WindowControls { get; } = WindowControls.None;
            public static DialogType DialogType { get; } = DialogType.INFO;
            public static DialogControls DialogControls { get; } = DialogControls.OK;
            public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Center;
            public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;
        }

        /// <summary>
        /// Differs from Info only in DialogType.
        /// </summary>
        internal static class Error
        {
            public static WindowControls WindowControls { get; } = WindowControls.None;
            public static DialogType DialogType { get; } = DialogType.ERROR;
            public static DialogControls DialogControls { get; } = DialogControls.OK;
            public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Center;
            public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;
        }

        internal static class Confirm
        {
            public static WindowControls WindowControls { get; } = WindowControls.None;
            public static DialogType DialogType { get; } = DialogType.INFO;
            /// <summary>
            /// The two flags are OR-combined, so both a Cancel and a Confirm button are offered.
            /// </summary>
            public static DialogControls DialogControls { get; } = DialogControls.Cancel | DialogControls.Confirm;
            public static DialogButtonsPosition DialogControlsPosition { get; } = DialogButtonsPosition.Center;
            public static ResizeMode ResizeMode { get; } = ResizeMode.NoResize;
        }

    }
}
