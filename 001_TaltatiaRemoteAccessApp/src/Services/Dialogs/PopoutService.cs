using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

/// <summary>
/// Shows a connection item in a pop-out window of its own.
/// </summary>
internal class PopoutService : IPopoutService
{
    private readonly WindowFactory<Popout> windowFactory;

    public PopoutService(WindowFactory<Popout> windowFactory)
    {
        this.windowFactory = windowFactory;
    }

    public vmWindow<vmConnectionItem> Open(vmConnectionItem connectionItem, string title)
    {
        return windowFactory.Open(connectionItem, title);
    }
}
