/*
 * Connection view model that shows a page in a TaltatiaWebView2 built from the secret options.
 * Connect navigates to the firm connection's IpAddress and Disconnect disposes the web view, and
 * each is guarded by the current status.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Controls;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Options;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmHtmlConnection : vmBase, IConnection, ICanBeReloaded
{
    private ConnectionStatus connectionStatus;
    private readonly TaltatiaWebView2 webView;

    public required vmConnectionItem ConnectionItem { get; init; }

    public vmFirmConnection FirmConnection { get; init; }
    public required string AssistanceNumber { get; init; }
    public object DisplayContent => webView;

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

    public vmHtmlConnection(vmFirmConnection firmConnection, IOptions<KraSecretOptions> options)
    {
        FirmConnection = firmConnection;
        webView = new TaltatiaWebView2(options);
        webView.Loaded += OnWebViewLoaded;
    }

    private void OnWebViewLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        Loaded?.Invoke(this);
    }

    public async Task Connect()
    {
        // Only a Disconnected connection starts connecting; any other status returns at once.
        if (ConnectionStatus != ConnectionStatus.Disconnected)
        {
            return;
        }

        // Connecting is written straight to the field, so no change event is raised for it. A
        // second Connect during the await already sees Connecting and returns. Connected then
        // differs from the field, so its setter raises the event.
        connectionStatus = ConnectionStatus.Connecting;
        await webView.Navigate(FirmConnection.IpAddress);
        ConnectionStatus = ConnectionStatus.Connected;
    }

    public void Disconnect()
    {
        // Only a Connected view is torn down. The status passes through Disconnecting to
        // Disconnected, and each step raises an event.
        if (ConnectionStatus != ConnectionStatus.Connected)
        {
            return;
        }

        ConnectionStatus = ConnectionStatus.Disconnecting;
        webView.Dispose();
        ConnectionStatus = ConnectionStatus.Disconnected;
    }

    public void Redraw(bool force)
    {
        // The force flag is ignored; the content is only renotified.
        OnPropertyChanged(nameof(DisplayContent));
    }
}
