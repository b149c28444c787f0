using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

/// <summary>
/// Shows read-only content in the main window or in a window of its own.
/// </summary>
internal class DisplayService : IDisplayService
{
    private readonly DialogFactory<Display> dialogFactory;
    private readonly WindowFactory<Display> windowFactory;

    public DisplayService(DialogFactory<Display> dialogFactory, WindowFactory<Display> windowFactory)
    {
        this.dialogFactory = dialogFactory;
        this.windowFactory = windowFactory;
    }

    public Task<bool> OpenAsync(vmBase displayContent, string title)
    {
        return dialogFactory.OpenAsync(null, displayContent, title);
    }

    public Task<bool> OpenWindowAsync(vmBase displayContent, string title)
    {
        return windowFactory.OpenAsync(displayContent, title);
    }
}
