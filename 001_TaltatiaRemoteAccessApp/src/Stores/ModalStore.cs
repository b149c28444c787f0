using Taltatia.RemoteAccess.App.Stores.Base;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// The dialog shown over one window (the main window or a pop-out). Setting a dialog opens it; the
/// store empties itself when that dialog closes.
/// </summary>
internal class ModalStore : StoreBase
{
    private IDialog? currentDialog;

    public IDialog? CurrentDialog
    {
        get => currentDialog;
        set
        {
            if (currentDialog != null)
            {
                currentDialog.Closing -= OnCurrentDialogClosing;
            }

            currentDialog = value;

            if (currentDialog != null)
            {
                currentDialog.Closing += OnCurrentDialogClosing;
            }

            OnPropertyChanged(nameof(CurrentDialog));
            OnPropertyChanged(nameof(IsOpen));
        }
    }

    public bool IsOpen => currentDialog != null;

    private void OnCurrentDialogClosing(bool result)
    {
        CurrentDialog = null;
    }
}
