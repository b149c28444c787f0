using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

/// <summary>
/// Shows a message as a dialog in a modal store (the main window's when none is given) or in a
/// window of its own; the message type picks the preset and the title.
/// </summary>
internal class MessageService : IMessageService
{
    private readonly DialogFactory<Message> dialogFactory;
    private readonly WindowFactory<Message> windowFactory;
    private readonly MessageFactory messageFactory;

    public MessageService(DialogFactory<Message> dialogFactory, WindowFactory<Message> windowFactory, MessageFactory messageFactory)
    {
        this.dialogFactory = dialogFactory;
        this.windowFactory = windowFactory;
        this.messageFactory = messageFactory;
    }

    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, Exception exception = null)
    {
        return Open(modalStore, messageFactory.Create(message, exception), messageType);
    }

    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, string exceptionString)
    {
        return Open(modalStore, messageFactory.Create(message, exceptionString), messageType);
    }

    public Task<bool> OpenAsync(string message, MessageType messageType, Exception exception = null)
    {
        return OpenAsync(null, message, messageType, exception);
    }

    public Task<bool> OpenAsync(string message, MessageType messageType, string exceptionString)
    {
        return OpenAsync(null, message, messageType, exceptionString);
    }

    public Task<bool> OpenWindowAsync(string message, MessageType messageType, Exception exception = null)
    {
        (string title, DialogType dialogType, DialogControls dialogControls) = Preset(messageType);
        return windowFactory.OpenAsync(messageFactory.Create(message, exception), title, null, dialogType, dialogControls);
    }

    private Task<bool> Open(ModalStore modalStore, vmMessage message, MessageType messageType)
    {
        (string title, DialogType dialogType, DialogControls dialogControls) = Preset(messageType);
        return dialogFactory.OpenAsync(modalStore, message, title, dialogType, dialogControls);
    }

    private static (string title, DialogType dialogType, DialogControls dialogControls) Preset(MessageType messageType)
    {
        return messageType switch
        {
            MessageType.ERROR => (Localization.dialog_error, Message.Error.DialogType, Message.Error.DialogControls),
            MessageType.CONFIRM => (Localization.dialog_attention, Message.Confirm.DialogType, Message.Confirm.DialogControls),
            _ => (Localization.dialog_attention, Message.Info.DialogType, Message.Info.DialogControls)
        };
    }
}
