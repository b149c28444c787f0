using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// A dialog as DialogFactory opens it (placed in a ModalStore) and as its buttons close it.
/// MessageService itself can't run here: its Message presets carry System.Windows.ResizeMode.
/// </summary>
public class DialogTests
{
    private static vmDialog<vmMessage> Dialog(Func<bool>? validate = null) =>
        new("Title", new vmMessage("Sure?", (string)null), validate, DialogType.INFO, DialogControls.Cancel | DialogControls.Confirm,
            DialogButtonsPosition.Center, null, new cmdModalCancel(), new cmdModalConfirm());

    [Fact]
    public async Task ConfirmAndCancelGiveTheAwaitedResultAndClearTheStore()
    {
        var store = new ModalStore();

        var confirmed = Dialog();
        store.CurrentDialog = confirmed;
        Assert.True(store.IsOpen);
        confirmed.ConfirmCommand.Execute(confirmed);
        await confirmed.WaitForResult;
        Assert.True(confirmed.Result);
        Assert.Null(store.CurrentDialog);

        // A confirm that fails validation leaves the dialog open; cancel closes it with false.
        var invalid = Dialog(() => false);
        store.CurrentDialog = invalid;
        invalid.ConfirmCommand.Execute(invalid);
        Assert.False(invalid.WaitForResult.IsCompleted);
        Assert.Same(invalid, store.CurrentDialog);
        invalid.CancelCommand.Execute(invalid);
        await invalid.WaitForResult;
        Assert.False(invalid.Result);
        Assert.False(store.IsOpen);
    }

    [Fact]
    public void NotificationShownAndClosed()
    {
        using var app = new AppServices();
        var notifications = app.Get<INotificationService>();
        var store = app.Get<NotificationStore>();

        var shown = notifications.Show("Offline", NotificationType.WARNING, true);
        Assert.Contains(shown, store.Notifications);

        // The close button removes it; closing it again through the service does nothing.
        shown.CloseCommand.Execute(shown);
        Assert.Empty(store.Notifications);
        notifications.Close(shown);
        Assert.Empty(store.Notifications);
    }
}
