/*
 * Drives the life of remote connections held by connection items and popped-out windows.
 * StartConnection runs the firm confirmation dialogs and records Test, then LoginError or LoginOK,
 * through the firm service around a reachability probe. Connect then builds the matching
 * connection from the factory and subscribes to its status changes. When a connection reports
 * Disconnecting, the handler records Logout and drops external programs from the store's active
 * list. ExitDisconnect does the same work directly after unsubscribing, and DisconnectAllActive,
 * whose messages concern closing the app, applies it to tabs, pop-outs and external programs in
 * that order.
 */
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.ViewModels;
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Status = Taltatia.RemoteAccess.App.Status;

namespace Taltatia.RemoteAccess.App.Services
{
    /// <summary>
    /// Keeps no connection state of its own; connections live in the items and in the two stores
    /// passed in, and the only link it holds is the status-change subscription made in Connect.
    /// </summary>
    class ConnectionService : IConnectionService
    {
        /// <summary>
        /// Shared store whose ActiveExternalConnections list tracks external-program connections
        /// from Connect until logout or app close.
        /// </summary>
        private readonly ConnectionStore connectionStore;
        /// <summary>
        /// Source of the open connection items and popped-out windows that DisconnectAllActive
        /// walks.
        /// </summary>
        private readonly ConnectionNavigationStore connectionNavigationStore;
        private readonly ConnectionFactory connectionFactory;
        /// <summary>
        /// Read at connect time: TaltatiaInternal and InternalApps choose between in-app and
        /// external program connections.
        /// </summary>
        private readonly IWritableOptions<KraOptions> options;
        private readonly IConnectionNavigationService connectionNavigationService;
        private readonly IFirmService firmService;
        private readonly IMessageService messageService;
        private readonly ILogger log;

        public ConnectionService(ConnectionStore connectionStore,
                                 ConnectionNavigationStore connectionNavigationStore,
                                 ConnectionFactory connectionFactory,
                                 IConnectionNavigationService connectionNavigationService,
                                 IFirmService firmService,
                                 IMessageService messageService,
                                 IWritableOptions<KraOptions> options,
                                 ILogger log)
        {
            this.connectionStore = connectionStore;
            this.connectionNavigationStore = connectionNavigationStore;
            this.connectionFactory = connectionFactory;
            this.options = options;
            this.connectionNavigationService = connectionNavigationService;
            this.firmService = firmService;
            this.messageService = messageService;
            this.log = log;
        }

        /// <summary>
        /// Window variant: a window whose item is already disconnected is popped back in. Otherwise
        /// the window is focused and the shared overload runs with the window's own ModalStore, so
        /// any confirmation or error dialog goes to that store.
        /// </summary>
        public async Task Disconnect(vmWindow<vmConnectionItem> window, bool ask)
        {
            if (window.DisplayContent.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                connectionNavigationService.Popin(window);
                return;
            }
            connectionNavigationService.Focus(window);
            // The bool result is dropped; if the user declines the confirmation, the connection
            // keeps running and nothing else happens.
            await Disconnect(window.DisplayContent, ask, window.ModalStore);
        }

        /// <summary>
        /// Tab variant: a disconnected item is closed outright. Otherwise the item is focused and
        /// disconnected with a null modal store.
        /// </summary>
        public async Task Disconnect(vmConnectionItem connectionItem, bool ask)
        {
            if(connectionItem.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                await connectionNavigationService.CloseConnectionItem(connectionItem);
                return;
            }
            connectionNavigationService.Focus(connectionItem);
            await Disconnect(connectionItem, ask, null);
        }

        /// <summary>
        /// Returns true when there is no connection or Disconnect was called, and false when the
        /// user declines or the call throws. It only asks the connection to disconnect; the Logout
        /// record comes from OnConnectionStatusChanged once the connection reports Disconnecting.
        /// </summary>
        private async Task<bool> Disconnect(vmConnectionItem connectionItem, bool ask, ModalStore? modalStore)
        {
            if (connectionItem.Connection == null)
            {
                return true;
            }

            // With ask false no dialog is shown and disconnection goes ahead directly.
            if (ask && !await messageService.OpenAsync(modalStore, Localization.dialog_connection_disconnect, MessageType.CONFIRM))
            {
                return false;
            }           
            try
            {
                connectionItem.Connection.Disconnect();
                return true;
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                // Cancellations propagate to the caller; any other error is logged and shown, and
                // false is returned.
                log.Error(ex, "Failed to disconnect connection");

                await messageService.OpenAsync(modalStore, Localization.error_internal, MessageType.ERROR);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the app may go on: nothing is active, there is no network, everything
        /// was disconnected, or the user forced past a failure. Returns false when the user cancels
        /// at any of the three confirmations.
        /// </summary>
        public async Task<bool> DisconnectAllActive(bool ask)
        {
            bool activeConnections = connectionNavigationStore.ConnectionItems.Any(c => c.ConnectionStatus != ConnectionStatus.Disconnected);
            // Any popped-out window counts as active, whatever the status of its item.
            if (connectionNavigationStore.PoppedOutConnections.Count > 0) activeConnections = true;
            if (connectionStore.ActiveExternalConnections.Count > 0) activeConnections = true;

            if (!activeConnections)
            {
                return true;
            }
            if (ask && !await messageService.OpenAsync(Localization.dialog_app_stillActive, MessageType.CONFIRM))
            {
                return false;
            }
            // Without network nothing is disconnected and true is returned; with ask true the user
            // must confirm this first.
            if(!NetworkService.IsNetworkAvailable)
            {
                if (ask && !await messageService.OpenAsync(Localization.dialog_app_exitNoInternet, MessageType.CONFIRM))
                {
                    return false;
                }
                return true; // No need to disconnect
            }

            try
            {
                // Tabs are copied to an array first, so the loop does not enumerate the live
                // collection while items are being disconnected.
                var items = new vmConnectionItem[connectionNavigationStore.ConnectionItems.Count];
                connectionNavigationStore.ConnectionItems.CopyTo(items, 0);
                foreach(vmConnectionItem item in items)
                {
                    // ExitDisconnect logs and swallows every error except cancellation, so one
                    // failing item does not stop the others.
                    await ExitDisconnect(item);
                }

                var popouts = new vmWindow<vmConnectionItem>[connectionNavigationStore.PoppedOutConnections.Count];
                connectionNavigationStore.PoppedOutConnections.CopyTo(popouts, 0);
                foreach (vmWindow<vmConnectionItem> window in popouts)
                {
                    await ExitDisconnect(window.DisplayContent);
                    window.Close(true);
                }

                // ExitDisconnect has already removed the external programs belonging to tabs and
                // pop-outs from this list, so this loop reaches only the ones left.
                foreach (vmExeExternalConnection exeExternalConnection in connectionStore.ActiveExternalConnections)
                {
                    exeExternalConnection.Disconnect();
                }

                return true;
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                // Any failure ends up here. With ask true the user can cancel closing (false) or
                // force it (true); with ask false closing proceeds.
                log.Error(ex, "Failed to disconnect active connections on close");
                if (ask && !await messageService.OpenAsync(Localization.dialog_app_exitFailed + "\r\n" + ex.Message, MessageType.CONFIRM))
                {
                    log.Debug("Forced closing cancelled");
                    return false;
                }
                log.Debug("Forced closing confirmed");
            }
            return true;
        }

        /// <summary>
        /// Close-time disconnect. It unsubscribes the status handler first, so the Disconnect call
        /// below does not also reach OnDisconnecting and write a second Logout. It then records
        /// Logout, drops an external program from the active list and disconnects. Errors other
        /// than cancellation are only logged.
        /// </summary>
        public async Task ExitDisconnect(vmConnectionItem connectionItem)
        {
            if (connectionItem.Connection is null)
            {
                return;
            }
            connectionItem.Connection.ConnectionStatusChanged -= OnConnectionStatusChanged;
            try
            {
                // If recording the logout throws, the catch below skips both the removal from the
                // list and the Disconnect call.
                await firmService.LoadConnectionDetail(connectionItem.Connection.FirmConnection.Firm,
                                                       connectionItem.Connection.FirmConnection,
                                                       Status.Logout,
                                                       connectionItem.Connection.AssistanceNumber);
                if (connectionItem.Connection is vmExeExternalConnection exeExternalConnection)
                {
                    connectionStore.ActiveExternalConnections.Remove(exeExternalConnection);
                }

                connectionItem.Connection.Disconnect();
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "ConnectionService.ExitDisconnect error");
            }
        }

        /// <summary>
        /// Records Logout when the connection reaches Disconnecting and detaches itself once it
        /// reports Disconnected, so a finished connection no longer calls back into this service.
        /// </summary>
        private async void OnConnectionStatusChanged(IConnection connection)
        {
            if (connection.ConnectionStatus == ConnectionStatus.Disconnecting)
            {
                await OnDisconnecting(connection);
            }
            if (connection.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                connection.ConnectionStatusChanged -= OnConnectionStatusChanged;
            }
        }
        /// <summary>
        /// Records Logout with the connection's own assistance number and removes an external
        /// program from ActiveExternalConnections. Cancellations are ignored silently; other errors
        /// are logged and shown with the exception attached.
        /// </summary>
        public async Task OnDisconnecting(IConnection connection)
        {
            try
            {
                await firmService.LoadConnectionDetail(connection.FirmConnection.Firm, 
                                                       connection.FirmConnection, 
                                                       Status.Logout, 
                                                       connection.AssistanceNumber);
                if (connection is vmExeExternalConnection exeExternalConnection)
                {
                    connectionStore.ActiveExternalConnections.Remove(exeExternalConnection);
                }
            }
            catch (TaskCanceledException)
            {
                // Skip failed connection
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to load connection detail on disconnect");
                await messageService.OpenAsync(Localization.error_connection_detail, MessageType.ERROR, ex);
            }
        }

        /// <summary>
        /// Steps run in a fixed order. A free item is picked, then the NDA and account checks run,
        /// either of which can stop before any status change. The item is marked Connecting, the
        /// firm connection gets a new ConnectionId and Test is recorded. The target is probed,
        /// LoginError or LoginOK is recorded, and the connection starts. Each caught failure after
        /// Connecting sets the item back to Disconnected.
        /// </summary>
        public async Task StartConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
        {
            // A busy item is not reused; a new item is opened and the connection goes there
            // instead.
            if (connectionItem.ConnectionStatus != ConnectionStatus.Disconnected)
            {
                connectionItem = await connectionNavigationService.OpenConnectionItem(false);
            }

            if (!await CheckNDA(firmConnection)) return;
            if (!await CheckAccountValidity(firmConnection)) return;

            connectionItem.ConnectionStatus = ConnectionStatus.Connecting;

            // Each attempt gets a fresh ConnectionId on the firm connection before any status is
            // recorded for it.
            firmConnection.ConnectionId = Guid.NewGuid().ToString();

            // NOTE: Test connection
            try
            {
                // A replacement item opened above shares the selected item's filter, so it still
                // carries the assistance number the user entered.
                await firmService.LoadConnectionDetail(firmConnection.Firm, firmConnection, Status.Test, connectionItem.Filter.AssistanceNumber.Value);
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to load connection detail on test");
                await messageService.OpenAsync(Localization.error_connection_detail, MessageType.ERROR, ex);
                connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
                return;
            }

            // TestConnection has already shown its own dialog. A failed probe is recorded as
            // LoginError, and if that record also fails its error is shown too; either way the
            // item returns to Disconnected.
            if (!await TestConnection(firmConnection, firmConnection.IpAddress))
            {
                try
                {
                    await firmService.LoadConnectionDetail(firmConnection.Firm, firmConnection, Status.LoginError, connectionItem.Filter.AssistanceNumber.Value);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    log.Error(ex, "Failed to load connection detail on login error");
                    await messageService.OpenAsync(Localization.error_connection_detail, MessageType.ERROR, ex);
                }
                connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
                return;
            }

            try
            {
                // LoginOK is recorded before the connection is built, so a failure here stops the
                // attempt before anything starts.
                await firmService.LoadConnectionDetail(firmConnection.Firm, firmConnection, Status.LoginOK, connectionItem.Filter.AssistanceNumber.Value);
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to load connection detail on connect");
                await messageService.OpenAsync(Localization.error_connection_detail, MessageType.ERROR, ex);
                connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
                return;
            }

            try
            {
                // Errors from building or starting the connection are shown with their raw
                // exception message, not a localized text.
                await Connect(connectionItem, firmConnection);
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, ex.Message);
                await messageService.OpenAsync(ex.Message, MessageType.ERROR);
                connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
            }
            return;
        }

        // NOTE: Create the correct connection for the firm connection
        private async Task Connect(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
        {
            // The switch picks the factory method. TXT only shows the firm connection's text and
            // resets the item. An unlisted type returns with the item still Connecting and no
            // connection attached.
            IConnection connection;
            switch (firmConnection.ConnectionType)
            {
                case ConnectionType.TALTATIA:
                    // The TALTATIA type runs in-app or as an external program depending on the
                    // TaltatiaInternal option.
                    connection = options.Value.TaltatiaInternal
                        ? connectionFactory.CreateExeInternalConnection(connectionItem, firmConnection)
                        : connectionFactory.CreateExeExternalConnection(connectionItem, firmConnection);
                    break;
                case ConnectionType.RDP:
                    connection = connectionFactory.CreateRdpConnection(connectionItem, firmConnection);
                    break;
                case ConnectionType.HTML:
                    connection = connectionFactory.CreateHtmlConnection(connectionItem, firmConnection);
                    break;
                case ConnectionType.TXT:
                    await messageService.OpenAsync(firmConnection.Text, MessageType.INFO);
                    connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
                    return;
                case ConnectionType.EXE:
                    // The first space-separated word of ExeParams names the program; for example
                    // "tool.exe -x" runs in-app when InternalApps contains "tool.exe". A null
                    // ExeParams gives a null name, which always leads to an external connection.
                    var exeName = firmConnection.ExeParams?.Split(' ')?.FirstOrDefault();
                    connection = (exeName != null && options.Value.InternalApps.Contains(exeName))
                        ? connectionFactory.CreateExeInternalConnection(connectionItem, firmConnection)
                        : connectionFactory.CreateExeExternalConnection(connectionItem, firmConnection);
                    break;
                default:
                    return;
            }
            // The connection is attached and subscribed before Connect is awaited, so status
            // changes raised while connecting already reach the handler.
            connectionItem.Connection = connection;
            connection.ConnectionStatusChanged += OnConnectionStatusChanged;
            await connection.Connect();
            // A running external program is tracked so closing the app and its logout record reach it.
            if (connection is vmExeExternalConnection exeExternalConnection)
            {
                connectionStore.ActiveExternalConnections.Add(exeExternalConnection);
            }
            // Focus goes back to the main window after a connection has started.
            FocusMainWindow();
        }

        private static void FocusMainWindow()
        {
            Application.Current.MainWindow.Focus();
        }

        //------------------
        // CHECKS
        //------------------
        private async Task<bool> CheckNDA(vmFirmConnection firmConnection)
        {
            // A null or empty NDA needs no confirmation; otherwise declining it shows an error and
            // stops the connection.
            if (!string.IsNullOrEmpty(firmConnection.Firm.NDA))
            {
                if (await messageService.OpenAsync(firmConnection.Firm.NDA, MessageType.CONFIRM))
                {
                    return true;
                }
                else
                {
                    await messageService.OpenAsync(Localization.error_nda_required, MessageType.ERROR);
                    return false;
                }
            }
            return true;
        }

        private async Task<bool> CheckAccountValidity(vmFirmConnection firmConnection)
        {
            // NeedToInform and NeedToConfirm each ask for confirmation with a message naming
            // firmConnection.Contact; any other validity passes without a dialog.
            if (firmConnection.AccountValidity == AccountValidity.NeedToInform && !await messageService.OpenAsync(string.Format(Localization.dialog_connection_needToInform, firmConnection.Contact), MessageType.CONFIRM))
                return false;
            if (firmConnection.AccountValidity == AccountValidity.NeedToConfirm && !await messageService.OpenAsync(string.Format(Localization.dialog_connection_needToConfirm, firmConnection.Contact), MessageType.CONFIRM))
                return false;
            return true;
        }

        /// <summary>
        /// Returns true when the target answered or when the type needs no probe (TXT, EXE). An
        /// AuthenticationException as the inner exception, as HttpClient raises for a rejected
        /// certificate, lets the user connect anyway. Other errors are logged and shown, and false
        /// is returned.
        /// </summary>
        private async Task<bool> TestConnection(vmFirmConnection firmConnection, string ipAddress)
        {
            try
            {
                switch (firmConnection.ConnectionType)
                {
                    case ConnectionType.TALTATIA:
                    case ConnectionType.RDP:
                        await TestTcp(firmConnection.ConnectionType, ipAddress);
                        return true;
                    case ConnectionType.HTML:
                        await TestWeb(ipAddress);
                        return true;
                    case ConnectionType.TXT:
                    case ConnectionType.EXE:
                        return true;
                    default:
                        log.Error($"Connection type {firmConnection.ConnectionType} not supported.");
                        await messageService.OpenAsync(Localization.error_connection_notSupported, MessageType.ERROR);
                        return false;
                }
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                if (ex?.InnerException is System.Security.Authentication.AuthenticationException)
                {
                    if (!await messageService.OpenAsync(Localization.dialog_connection_sslInvalid, MessageType.CONFIRM))
                    {
                        return false;
                    }
                    log.Warning("Connecting to server " + firmConnection.IpAddress + " with invalid ssl certfiacte.");
                    return true;
                }
                log.Error(ex, "Connection test failed");
                await messageService.OpenAsync(Localization.error_connection_failed, MessageType.ERROR, ex);
                return false;
            }
        }

        /// <summary>
        /// The address is used as the request URI of a client with no base address, so it must be
        /// an absolute URL. Any non-success status throws with the status code in the message.
        /// </summary>
        private static async Task TestWeb(string ipAddress)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(ipAddress);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(string.Format(Localization.error_connection_testWeb, ipAddress, response.StatusCode));
            }
        }

        private static async Task TestTcp(ConnectionType type, string ipAddress)
        {
            // A TALTATIA address without a port, or a port that is not a number, ends up here.
            if (!TryParseIpAddress(type, ipAddress, out string host, out int port))
            {
                throw new Exception(string.Format(Localization.error_connection_missingPort, ipAddress));
            }

            using var tcpClient = new TcpClient();
            // These timeouts govern later reads and writes; ConnectAsync is not bounded by them.
            tcpClient.ReceiveTimeout = 1000;
            tcpClient.SendTimeout = 1000;
            await tcpClient.ConnectAsync(host, port);
            if (!tcpClient.Connected)
            {
                throw new ApplicationException(Localization.error_connection_timeout);
            }
        }

        /// <summary>
        /// A bare "host" means port 3389 for RDP and a parse failure for TALTATIA; "host:port" is used
        /// by every type. Example: "srv:3390" gives srv and 3390.
        /// </summary>
        private static bool TryParseIpAddress(ConnectionType type, string ipAddress, out string host, out int port)
        {
            // The out values start as "" and -1, so every false return leaves them set.
            host = "";
            port = -1;
            var split = ipAddress.Split(':');
            if (split.Length == 1)
            {
                if (type == ConnectionType.RDP)
                {
                    host = split[0];
                    port = 3389;
                    return true;
                }
                if (type == ConnectionType.TALTATIA)
                {
                    return false;
                }
            }
            // With more than one colon only the first two parts count: "a:1:2" gives host a and
            // port 1, while a non-numeric port returns false.
            if (int.TryParse(split[1], out int _port))
            {
                host = split[0];
                port = _port;
                return true;
            }
            return false;
        }
    }
}
