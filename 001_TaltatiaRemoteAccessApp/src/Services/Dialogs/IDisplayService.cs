/*
 * Shows a view model under a title, either inline or in its own window, and awaits a bool result.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services.Dialogs
{
    internal interface IDisplayService
    {
        Task<bool> OpenAsync(vmBase displayContent, string title);

        Task<bool> OpenWindowAsync(vmBase displayContent, string title);
    }
}
