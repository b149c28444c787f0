/*
 * Switches the shared NavigationStore to a view model of one type, built fresh by the supplied
 * factory on each Navigate call, so no instance is reused between navigations.
 */
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services;

internal class NavigationService<TViewModel>: INavigationService
    where TViewModel: vmBase
{
    private readonly NavigationStore navigationStore;
    private readonly Func<TViewModel> createViewModel;

    public NavigationService(NavigationStore navigationStore, Func<TViewModel> createViewModel)
    {
        this.navigationStore = navigationStore;
        this.createViewModel = createViewModel;
    }

    public void Navigate()
    {
        navigationStore.CurrentViewModel = createViewModel();
    }
}
