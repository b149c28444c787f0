using System.Collections.ObjectModel;
using Taltatia.RemoteAccess.App.Stores.Base;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// The connection items: those in tabs of the main window, those popped out into their own
/// windows, and the selected tab.
/// </summary>
internal class ConnectionNavigationStore : StoreBase
{
    public ObservableCollection<vmConnectionItem> ConnectionItems { get; } = new();

    private ObservableCollection<vmWindow<vmConnectionItem>>? poppedOutConnections;

    // Created on first use: a pop-out window is a WPF type, and the store is also built where WPF
    // doesn't run (the tests).
    public ObservableCollection<vmWindow<vmConnectionItem>> PoppedOutConnections => poppedOutConnections ??= new();

    private vmConnectionItem? selectedConnectionItem;

    public vmConnectionItem? SelectedConnectionItem
    {
        get => selectedConnectionItem;
        set
        {
            selectedConnectionItem = value;
            OnPropertyChanged(nameof(SelectedConnectionItem));
        }
    }
}
