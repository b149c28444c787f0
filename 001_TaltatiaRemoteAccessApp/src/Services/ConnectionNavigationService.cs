using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services;

/// <summary>
/// Keeps each connection item in a tab of the main window or in a pop-out window, moves it between
/// the two, and follows its connection: a loaded connection is redrawn under the overlays, one
/// asking for focus is brought forward, and an ended one is dropped, its pop-out docked back first.
/// </summary>
internal class ConnectionNavigationService : IConnectionNavigationService
{
    private readonly ConnectionNavigationStore connectionNavigationStore;
    private readonly ConnectionItemFactory connectionItemFactory;
    private readonly IPopoutService popoutService;
    private readonly Func<IConnectionService> connectionServiceFactory;
    private readonly IOverlayControlService overlayControlService;

    public ConnectionNavigationService(ConnectionNavigationStore connectionNavigationStore, ConnectionItemFactory connectionItemFactory,
                                       IPopoutService popoutService, Func<IConnectionService> connectionServiceFactory,
                                       IOverlayControlService overlayControlService)
    {
        this.connectionNavigationStore = connectionNavigationStore;
        this.connectionItemFactory = connectionItemFactory;
        this.popoutService = popoutService;
        this.connectionServiceFactory = connectionServiceFactory;
        this.overlayControlService = overlayControlService;
    }

    /// <summary>
    /// Without a new filter the item takes the selected item's filter, so it opens on the same firm
    /// and assistance number.
    /// </summary>
    public Task<vmConnectionItem> OpenConnectionItem(bool newFilter = true)
    {
        var selected = connectionNavigationStore.SelectedConnectionItem;
        var connectionItem = newFilter || selected == null
            ? connectionItemFactory.Create()
            : connectionItemFactory.CreateWithFilter(selected.Filter);

        connectionItem.ConnectionStatusChanged += OnConnectionItemStatusChanged;
        connectionNavigationStore.ConnectionItems.Add(connectionItem);
        connectionNavigationStore.SelectedConnectionItem = connectionItem;

        return Task.FromResult(connectionItem);
    }

    public void Focus(vmConnectionItem connectionItem)
    {
        if (connectionItem.IsPoppedOut)
        {
            FocusPopout(connectionItem);
            return;
        }

        connectionNavigationStore.SelectedConnectionItem = connectionItem;
    }

    private void FocusPopout(vmConnectionItem connectionItem)
    {
        Focus(FindPopout(connectionItem)!);
    }

    public void Focus(vmWindow<vmConnectionItem> connectionItemPopout)
    {
        connectionItemPopout.Focus();
    }

    public Task Popout(vmConnectionItem connectionItem)
    {
        RemoveTab(connectionItem);
        connectionItem.IsPoppedOut = true;
        connectionNavigationStore.PoppedOutConnections.Add(popoutService.Open(connectionItem, connectionItem.Label));

        return Task.CompletedTask;
    }

    public void Popin(vmWindow<vmConnectionItem> connectionItemPopout)
    {
        var connectionItem = connectionItemPopout.DisplayContent;

        connectionNavigationStore.PoppedOutConnections.Remove(connectionItemPopout);
        connectionItemPopout.Close(true);
        // Releases the connection's content from the closed window before a tab shows it again.
        connectionItemPopout.Window.DataContext = null;

        connectionItem.IsPoppedOut = false;
        connectionNavigationStore.ConnectionItems.Add(connectionItem);
        connectionNavigationStore.SelectedConnectionItem = connectionItem;
    }

    public Task CloseConnectionItem(vmConnectionItem connectionItem)
    {
        connectionItem.ConnectionStatusChanged -= OnConnectionItemStatusChanged;
        RemoveTab(connectionItem);
        connectionItem.Dispose();

        return Task.CompletedTask;
    }

    private void RemoveTab(vmConnectionItem connectionItem)
    {
        connectionNavigationStore.ConnectionItems.Remove(connectionItem);
        if (connectionNavigationStore.SelectedConnectionItem == connectionItem)
        {
            connectionNavigationStore.SelectedConnectionItem = connectionNavigationStore.ConnectionItems.LastOrDefault();
        }
    }

    private vmWindow<vmConnectionItem>? FindPopout(vmConnectionItem connectionItem)
    {
        return connectionNavigationStore.PoppedOutConnections.FirstOrDefault(w => w.DisplayContent == connectionItem);
    }

    private async void OnConnectionItemStatusChanged(vmConnectionItem connectionItem)
    {
        bool disconnected = connectionItem.ConnectionStatus == ConnectionStatus.Disconnected;

        // Re-subscribed on each change, so a connection is followed once while it is not
        // disconnected.
        if (connectionItem.Connection is ICanBeReloaded reloadable)
        {
            reloadable.Loaded -= OnConnectionLoaded;
            if (!disconnected)
            {
                reloadable.Loaded += OnConnectionLoaded;
            }
        }

        if (connectionItem.Connection is ICanRequestFocus focusable)
        {
            focusable.FocusRequested -= OnConnectionFocusRequested;
            if (!disconnected)
            {
                focusable.FocusRequested += OnConnectionFocusRequested;
            }
        }

        // An ended connection leaves its item, which shows its firm again and can connect anew;
        // a pop-out is first docked back into the tabs by the connection service.
        if (disconnected)
        {
            if (connectionItem.IsPoppedOut)
            {
                await DockBack(connectionItem);
            }
            connectionItem.Connection = null;
        }
        else if (connectionItem.ConnectionStatus != ConnectionStatus.Disconnecting)
        {
            // A connection that starts enables the pop-out. Its end may be reported from a worker
            // thread (an exited program), so it isn't announced; the command checks each click.
            connectionItem.PopoutCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// An external program that exits reports it from a worker thread; the window and the tabs
    /// change on the UI thread.
    /// </summary>
    private Task DockBack(vmConnectionItem connectionItem)
    {
        var window = FindPopout(connectionItem)!;
        return Application.Current.Dispatcher.Invoke(() => connectionServiceFactory().Disconnect(window, false));
    }

    /// <summary>
    /// The connection's native window covers the overlays, so they are raised over it again.
    /// </summary>
    private void OnConnectionLoaded(IConnection connection)
    {
        connection.Redraw(false);
        overlayControlService.RequestRefresh();
    }

    private void OnConnectionFocusRequested(IConnection connection)
    {
        Focus(connection.ConnectionItem);
    }
}
