using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    /// <summary>
    /// A connection belongs to exactly one connection item and uses one firm connection.
    /// </summary>
    internal interface IConnection
    {
        /// <summary>
        /// Task used for connecting (start connecting and wait until it ends)
        /// </summary>
        Task Connect();

        /// <summary>
        /// Initiates disconnect
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Redraws connection view containers
        /// </summary>
        /// <param name="force">This param shouldn't take any affect in new loader.</param>
        void Redraw(bool force);

        /// <summary>
        /// Connection content (RDP view control or Taltatia loader view)
        /// </summary>
        object DisplayContent { get; }

        /// <summary>
        /// Connection used for connection
        /// </summary>
        vmFirmConnection FirmConnection { get; }

        /// <summary>
        /// ConnectionItem containing this instance
        /// </summary>
        vmConnectionItem ConnectionItem { get; }

        /// <summary>
        /// Status of connection (connecting, connected, disconnecting, disconnected)
        /// </summary>
        ConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Event that notifies facing view about connection status changes
        /// </summary>
        event Action<IConnection> ConnectionStatusChanged;

        /// <summary>
        /// Firm assistance phone number, as handed to LoadConnectionDetail.
        /// </summary>
        string AssistanceNumber { get; }
    }
}
