using Taltatia.RemoteAccess.App.Stores.Base;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// The view model of the main window's content (login or home); the window follows its changes.
/// </summary>
internal class NavigationStore : StoreBase
{
    private vmBase? currentViewModel;

    public vmBase? CurrentViewModel
    {
        get => currentViewModel;
        set
        {
            currentViewModel = value;
            OnPropertyChanged(nameof(CurrentViewModel));
        }
    }
}
