/*
 * View model for a popout window. The constructor stores the content and the commands, makes
 * itself the window's DataContext and shows the window at once. Close is the completion path. A
 * confirming close is blocked when validateContent returns false. Otherwise Close records Result,
 * sets IsClosing, completes WaitForResult, raises Closing and closes the window. Callers await
 * WaitForResult and then read Result.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmWindow<T> : vmBase, IPopoutWindow<T>
    {
        public string Title { get; init; }

        public T DisplayContent { get; init; }

        public object DisplayObject => DisplayContent;

        public DialogType DialogType { get; init; }

        public DialogControls DialogControls { get; init; }

        public DialogButtonsPosition DialogControlsPosition { get; init; }

        public WindowControls WindowControls { get; init; }

        public ResizeMode ResizeMode { get; init; }

        /// <summary>
        /// TrySetResult is used, so calling Close more than once does not throw on the already
        /// completed task.
        /// </summary>
        private readonly TaskCompletionSource taskCompletionSource = new();

        public bool HasDialogControls => DialogControls != DialogControls.None;

        public event Action<bool> Closing;

        public PopoutWindow Window { get; init; }

        public ModalStore ModalStore { get; init; }

        public cmdConnectionItemPopin PopinCommand { get; init; }
        public cmdConnectionItemRedraw RedrawCommand { get; init; }
        public cmdWindowMinimize MinimizeCommand { get; init; }
        public cmdWindowMaximize MaximizeCommand { get; init; }
        public cmdBase CancelCommand { get; init; }
        public cmdBase ConfirmCommand { get; init; }

        private readonly Func<bool> validateContent;

        public vmWindow(T content, PopoutWindow window, string title, Func<bool> validateContent, DialogType dialogType, DialogControls dialogControls, WindowControls windowControls, DialogButtonsPosition dialogButtonsPosition, ResizeMode resizeMode, ModalStore modalStore, cmdBaseAsync cancelCommand, cmdWindowConfirm confirmCommand, cmdWindowMinimize minimizeCommand, cmdWindowMaximize maximizeCommand, cmdConnectionItemPopin popinCommand, cmdConnectionItemRedraw redrawCommand)
        {
            DisplayContent = content;
            Window = window;
            Title = title;
            DialogType = dialogType;
            DialogControls = dialogControls;
            WindowControls = windowControls;
            DialogControlsPosition = dialogButtonsPosition;
            ResizeMode = resizeMode;
            ModalStore = modalStore;
            CancelCommand = cancelCommand;
            ConfirmCommand = confirmCommand;
            MinimizeCommand = minimizeCommand;
            MaximizeCommand = maximizeCommand;
            PopinCommand = popinCommand;
            RedrawCommand = redrawCommand;
            this.validateContent = validateContent;

            // A window that cannot be resized sizes itself to its content in both directions; any
            // other resize mode keeps a manual size.
            window.SizeToContent = ResizeMode == ResizeMode.NoResize ? SizeToContent.WidthAndHeight : SizeToContent.Manual;

            window.DataContext = this;
            // Show rather than ShowDialog, so the constructor returns while the window stays open.
            window.Show();
        }

        public void Focus()
        {
            this.Window.Focus();
        }

        public void Close(bool result)
        {
            // Only a confirming close whose validator returns exactly false is refused; a missing
            // validator lets it through, and Close(false) always proceeds.
            if (result && validateContent?.Invoke() == false) return;

            Result = result;
            IsClosing = true;
            // Result and IsClosing are set before the task completes, so code awaiting
            // WaitForResult reads the final values.
            taskCompletionSource.TrySetResult();
            Closing?.Invoke(result);
            Window.Close();
        }

        public Task WaitForResult => taskCompletionSource.Task;
        public bool Result { get; private set; }
        public bool IsClosing { get; private set; }
    }
}
