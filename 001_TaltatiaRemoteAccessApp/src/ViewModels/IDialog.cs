using Taltatia.RemoteAccess.App.Commands;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    /// <summary>
    /// Closing, WaitForResult and Result all report the same true or false passed to Close.
    /// </summary>
    internal interface IDialog : IDisposable
    {
        string Title { get; }

        object DisplayObject { get; }

        DialogType DialogType { get; }

        DialogControls DialogControls { get; }

        DialogButtonsPosition DialogControlsPosition { get; }

        /// <summary>
        /// False when DialogControls is None, so no buttons are shown.
        /// </summary>
        bool HasDialogControls { get; }

        cmdBase ConfirmCommand { get; }

        cmdBase CancelCommand { get; }

        /// <summary>
        /// Event triggered when closing IDialog. 
        /// Returns value true if dialog is confirmed, and false if it's closed (canceled).
        /// </summary>
        event Action<bool> Closing;

        /// <summary>
        /// Task, completed when closing IDialog.
        /// </summary>
        Task WaitForResult { get; }

        /// <summary>
        /// Value true if dialog is confirmed, and false if it's closed (canceled).
        /// </summary>
        bool Result { get; }

        /// <summary>
        /// Invoke closing IDialog with given value (true if dialog is confirmed, and false if it's closed/canceled).
        /// </summary>
        void Close(bool result);
    }

    /// <summary>
    /// Typed access to the content that DisplayObject returns as object.
    /// </summary>
    internal interface IDialog<T> : IDialog
    {
        T DisplayContent { get; }
    }
}
