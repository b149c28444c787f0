/*
 * Dialog view model that holds the title, content, type and control layout, and completes a task
 * when it is closed. Callers await WaitForResult and then read Result, while Closing tells
 * subscribers the outcome.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmDialog<T> : vmBase, IDialog<T>
{
    private readonly Func<bool>? validateContent;

    public string Title { get; init; }
    public T DisplayContent { get; init; }
    public object DisplayObject => DisplayContent!;
    public DialogType DialogType { get; init; }
    public DialogControls DialogControls { get; init; }
    public DialogButtonsPosition DialogControlsPosition { get; init; }
    public bool HasDialogControls => true;

    public event Action<bool>? Closing;

    public cmdBase CancelCommand { get; init; }
    public cmdBase ConfirmCommand { get; init; }

    private readonly TaskCompletionSource taskCompletionSource = new();
    public Task WaitForResult => taskCompletionSource.Task;
    public bool Result { get; private set; }

    public vmDialog(string title, T displayContent, Func<bool>? validateContent, DialogType dialogType, DialogControls dialogControls,
                    DialogButtonsPosition dialogControlsPosition, IMessageService messageService,
                    cmdModalCancel cancelCommand, cmdModalConfirm confirmCommand)
    {
        Title = title;
        DisplayContent = displayContent;
        DialogType = dialogType;
        DialogControls = dialogControls;
        DialogControlsPosition = dialogControlsPosition;

        CancelCommand = cancelCommand;
        ConfirmCommand = confirmCommand;

        this.validateContent = validateContent;
    }

    public void Close(bool result)
    {
        // Only a confirming close is validated. If validateContent returns false, the dialog stays
        // open with no state change and no event; a null validator or a true result lets it close.
        // A cancelling close always proceeds.
        if (result)
        {
            if (validateContent?.Invoke() == false)
            {
                return;
            }
        }

        Result = result;
        // TrySetResult lets Close run more than once without throwing. Later calls still overwrite
        // Result and raise Closing again.
        taskCompletionSource.TrySetResult();
        Closing?.Invoke(result);
    }
}
