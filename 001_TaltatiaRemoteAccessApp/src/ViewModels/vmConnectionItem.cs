/*
 * View model for one connection item. It pairs a filter that picks a firm and an assistance number
 * with an optional live IConnection and the item commands. Status reads and writes go to the
 * connection when one is attached and to a local field otherwise. Status events from the attached
 * connection become property-change notifications and are re-raised as ConnectionStatusChanged,
 * with the item as the argument.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Resources;
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmConnectionItem : vmBase
{
    private ConnectionStatus connectionStatus;
    private IConnection? connection;

    public vmFilter Filter { get; init; }
    public bool IsPoppedOut { get; set; }
    /// <summary>
    /// The text depends on the filter. With no firm selected it is the localized new-connection
    /// text. With a firm and a null or empty assistance number it is the firm name. Otherwise both
    /// are joined, so assistance number 42 with firm "Firm A" gives "42 - Firm A".
    /// </summary>
    public string Label
    {
        get
        {
            if (Filter.SelectedFirm == null)
            {
                return Localization.connection_new;
            }
            else if (string.IsNullOrEmpty(Filter.AssistanceNumber.Value))
            {
                return Filter.SelectedFirm.Name;
            }
            else
            {
                return Filter.AssistanceNumber.Value + " - " + Filter.SelectedFirm.Name;
            }
        }
    }

    public event Action<vmConnectionItem>? ConnectionStatusChanged;

    public ConnectionStatus ConnectionStatus
    {
        get
        {
            // While no connection is attached, the locally stored status is reported. Once a
            // connection is attached, its own status is used and the local field is ignored.
            if (connection == null)
            {
                return connectionStatus;
            }
            return connection.ConnectionStatus;
        }
        set
        {
            if (connection == null)
            {
                connectionStatus = value;
            }
            else
            {
                connection.ConnectionStatus = value;
            }
            OnPropertyChanged(nameof(ConnectionStatus));
        }
    }
    public IConnection? Connection
    {
        get => connection;
        // The handler moves from the old connection to the new one, so a replaced connection
        // raises no more events on this item.
        set
        {
            if (connection != null)
            {
                connection.ConnectionStatusChanged -= OnConnectionStatusChanged;
            }
            connection = value;

            if (connection != null)
            {
                connection.ConnectionStatusChanged += OnConnectionStatusChanged;
            }

            if (connection == null)
            {
                // This runs after the field has been cleared, so the ConnectionStatus setter
                // writes Disconnected into the local field.
                ConnectionStatus = ConnectionStatus.Disconnected;
            }

            OnPropertyChanged(nameof(Connection));
            OnPropertyChanged(nameof(ConnectionStatus));
            OnPropertyChanged(nameof(Label));
        }
    }

    public cmdConnectionItemAdd AddCommand { get; init; }
    public cmdConnectionItemClose CloseCommand { get; init; }
    public cmdConnectionItemPopout PopoutCommand { get; init; }
    public cmdConnectionItemSelect SelectCommand { get; init; }
    public cmdConnectionItemRedraw RedrawCommand { get; init; }

    public vmConnectionItem(vmFilter filter,
                            cmdConnectionItemAdd addCommand,
                            cmdConnectionItemClose closeCommand,
                            cmdConnectionItemPopout popoutCommand,
                            cmdConnectionItemSelect selectCommand,
                            cmdConnectionItemRedraw redrawCommand)
    {
        Filter = filter;
        AddCommand = addCommand;
        CloseCommand = closeCommand;
        PopoutCommand = popoutCommand;
        SelectCommand = selectCommand;
        RedrawCommand = redrawCommand;
    }

    /// <summary>
    /// The connection argument is not used. The item raises its own notifications and passes itself
    /// to the listeners.
    /// </summary>
    private void OnConnectionStatusChanged(IConnection connection)
    {
        OnPropertyChanged(nameof(ConnectionStatus));
        OnPropertyChanged(nameof(Label));
        ConnectionStatusChanged?.Invoke(this);
    }

    public override void Dispose()
    {
        if (connection != null)
        {
            connection.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }

        AddCommand?.Dispose();
        CloseCommand?.Dispose();
        PopoutCommand?.Dispose();

        base.Dispose();
    }
}
