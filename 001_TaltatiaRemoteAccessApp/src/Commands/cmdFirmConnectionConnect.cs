/*
 * Starts a connection for the firm connection passed as command parameter, pairing it with the
 * connection item currently selected in the shared navigation store. CanExecute accepts only
 * vmFirmConnection parameters that also pass the base check. ExecuteAsync hands both objects to
 * the connection service and, if the start is cancelled, marks the selected item as disconnected.
 */
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to start a connection on firm
    /// </summary>
    class cmdFirmConnectionConnect : cmdNetworkBaseAsync
    {
        private readonly IConnectionService _connectionService;
        private readonly ConnectionNavigationStore _connectionNavigationStore;

        /// <summary>
        /// Constructor to initialize the command
        /// </summary>
        /// <param name="connectionService">instance of <see cref="IConnectionService"/></param>
        /// <param name="connectionNavigationStore">instance of <see cref="ConnectionNavigationStore"/></param>
        public cmdFirmConnectionConnect(IConnectionService connectionService, ConnectionNavigationStore connectionNavigationStore)
        {
            _connectionService = connectionService;
            _connectionNavigationStore = connectionNavigationStore;
        }

        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            return (  parameter is vmFirmConnection
                    && base.CanExecute(parameter));
        }

        /// <inheritdoc/>
        public override async Task ExecuteAsync(object parameter)
        {
            if (!(parameter is vmFirmConnection firmConnection))
            {
                throw new ArgumentException($"{nameof(cmdFirmConnectionConnect)} requires CommandParameter of type {nameof(vmFirmConnection)}", nameof(parameter));
            }

            // The target item comes from the navigation store, not from the parameter, so the
            // selection must be set before the command runs.
            vmConnectionItem connectionItem = _connectionNavigationStore.SelectedConnectionItem;

            try
            {
                // Only TaskCanceledException is caught here; any other failure from the service
                // propagates to the caller unchanged.
                await _connectionService.StartConnection(connectionItem, firmConnection);
            }
            catch(TaskCanceledException)
            {
                connectionItem.ConnectionStatus = ConnectionStatus.Disconnected;
            }            
            
        }
    }
}
