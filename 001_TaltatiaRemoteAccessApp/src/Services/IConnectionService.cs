using Taltatia.RemoteAccess.App.ViewModels;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    /// <summary>
    /// Wraps connection instances so that a disconnect is always asked for and awaited through one
    /// place.
    /// </summary>
    internal interface IConnectionService
    {
        /// <summary>
        /// Wrapper for connection instance disconnect on exit: sends the Logout record, drops its
        /// external programs and disconnects the connection instance.
        /// </summary>
        /// <param name="connectionItem">connection instance</param>
        Task ExitDisconnect(vmConnectionItem connectionItem);

        /// <summary>
        /// Asks connection instance to close given popout window.
        /// </summary>
        /// <param name="window">popout window</param>
        /// <param name="ask">ask to confirm disconnection</param>
        Task Disconnect(vmWindow<vmConnectionItem> window, bool ask);

        /// <summary>
        /// Asks connection instance to disconnect and wait for response.
        /// </summary>
        /// <param name="connectionItem">connection instance</param>
        /// <param name="ask">ask to confirm disconnection</param>
        Task Disconnect(vmConnectionItem connectionItem, bool ask);

        /// <summary>
        /// Disconnects all opened remote connections
        /// </summary>
        /// <param name="ask">ask to confirm disconnection</param>
        Task<bool> DisconnectAllActive(bool ask);

        /// <summary>
        /// Starts (RP) remote connection
        /// </summary>
        /// <param name="connectionItem">connection instance to initiate connection</param>
        /// <param name="firmConnection">connection to start</param>
        Task StartConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection);
    }
}
