/*
 * Opens a connection item under a title and returns the window view model typed to that item.
 */
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

internal interface IPopoutService
{
    vmWindow<vmConnectionItem> Open(vmConnectionItem connectionItem, string title);
}
