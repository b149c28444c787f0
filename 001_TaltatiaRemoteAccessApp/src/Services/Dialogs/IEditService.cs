/*
 * Opens an editable view model under a title and awaits a bool; the window variant also takes a
 * bool-returning validate callback.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

internal interface IEditService
{
    public Task<bool> OpenAsync(vmBase editableViewModel, string title);

    public Task<bool> OpenWindowAsync(vmBase editableViewModel, string title, Func<bool> validate);
}
