/*
 * Connection view model for a remote desktop session handled by Rdp. The constructor splits the
 * firm connection's address into a host and a nullable port, then passes them to Rdp together with
 * the credentials and the configured RDP mode. Rdp's status and load events are re-raised with
 * this connection as the argument. A disconnect that carries a reason is shown to the user as a
 * notification.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Connections;
using Taltatia.RemoteAccess.App.Utils.Options;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmRdpConnection : vmBase, IConnection, ICanBeReloaded
{
    private readonly IWritableOptions<KraOptions> options;
    private readonly INotificationService notificationService;
    private readonly Rdp rdp;
    private ConnectionStatus connectionStatus;

    public required vmConnectionItem ConnectionItem { get; init; }

    public vmFirmConnection FirmConnection { get; init; }
    public required string AssistanceNumber { get; init; }
    public object DisplayContent => rdp.DisplayContent;

    public event Action<IConnection>? Loaded;
    public event Action<IConnection>? ConnectionStatusChanged;

    public ConnectionStatus ConnectionStatus
    {
        get => connectionStatus;
        set
        {
            if (connectionStatus == value)
            {
                return;
            }

            connectionStatus = value;
            OnPropertyChanged(nameof(ConnectionStatus));
            ConnectionStatusChanged?.Invoke(this);
        }
    }

    public vmRdpConnection(vmFirmConnection firmConnection, INotificationService notificationService,
                           IWritableOptions<KraOptions> options)
    {
        FirmConnection = firmConnection;
        this.notificationService = notificationService;
        this.options = options;

        (string ip, int? port) = ConnectionUtils.SplitIp(firmConnection.IpAddress);
        rdp = new Rdp(firmConnection.Username, firmConnection.Domain, ip, port, firmConnection.Password, options.Value.RdpMode);
        rdp.ConnectionStatusChanged += OnRdpConnectionStatusChanged;
        rdp.Loaded += OnRdpLoaded;
    }

    private void OnRdpLoaded()
    {
        Loaded?.Invoke(this);
    }

    private void OnRdpConnectionStatusChanged(ConnectionStatus connectionStatus)
    {
        // The status is stored first, so listeners see Disconnected before the notification is
        // shown.
        ConnectionStatus = connectionStatus;

        // A notification appears only for Disconnected with a non-empty reason. It is a closable
        // INFO notification made of the localized message formatted with the firm name, a new
        // line, and then the reason.
        if (connectionStatus == ConnectionStatus.Disconnected && !string.IsNullOrEmpty(rdp.DisconnectedReason))
        {
            notificationService.Show($"{string.Format(Localization.notification_rdp_disconnected, FirmConnection.Firm.Name)}{Environment.NewLine}{rdp.DisconnectedReason}", NotificationType.INFO, true);
        }
    }

    public Task Connect()
    {
        // Rdp.Connect runs synchronously; the completed task only satisfies the IConnection
        // signature.
        rdp.Connect();
        return Task.CompletedTask;
    }

    public void Disconnect()
    {
        rdp.Disconnect();
    }

    public void Redraw(bool force)
    {
        // Without force, a redraw happens only in Reconnect mode; other modes skip it.
        if (!force && options.Value.RdpMode != RdpMode.Reconnect)
        {
            return;
        }

        rdp.Redraw();
        OnPropertyChanged(nameof(DisplayContent));
    }

    public override void Dispose()
    {
        rdp.ConnectionStatusChanged -= OnRdpConnectionStatusChanged;
        base.Dispose();
    }
}
