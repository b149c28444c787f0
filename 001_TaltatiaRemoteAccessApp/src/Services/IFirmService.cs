using Taltatia.RemoteAccess.App.ViewModels;
using System.Linq;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    /// <summary>
    /// Loads data into the passed view models instead of returning it, so callers keep their own
    /// references.
    /// </summary>
    internal interface IFirmService
    {
        /// <summary>
        /// Loads all firms data from KRA database server.
        /// </summary>
        Task LoadFirms();

        /// <summary>
        /// Loads all firm connections data from KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        Task LoadConnections(vmFirm firm);

        /// <summary>
        /// Loads all users that are logged remote desktops connected to firms desktops.
        /// </summary>
        /// <param name="firm">firm view model</param>
        Task LoadLoggedUsers(vmFirm firm);

        /// <summary>
        /// Loads firm detail data from KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        Task LoadFirmDetail(vmFirm firm);

        /// <summary>
        /// Loads firm connection detail data from KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        /// <param name="firmConnection">firm connection view model</param>
        /// <param name="status">status of connection (loaded from server or updated)</param>
        /// <param name="assistanceNumber">firm assistance phone number</param>
        Task LoadConnectionDetail(vmFirm firm, vmFirmConnection firmConnection, Status status, string assistanceNumber);

        /// <summary>
        /// Deletes connection from KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        /// <param name="firmConnection">firm connection view model</param>
        Task DeleteConnection(vmFirm firm, vmFirmConnection firmConnection);

        /// <summary>
        /// Adds new firm connection view model, send request to store it in KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        /// <param name="firmConnection">firm connection edit view model</param>
        Task AddConnection(vmFirm firm, vmFirmConnectionEdit firmConnection);

        /// <summary>
        /// Updates connection view model, send request to update it in KRA database server.
        /// </summary>
        /// <param name="firm">firm view model</param>
        /// <param name="firmConnection">firm connection edit view model</param>
        Task UpdateConnection(vmFirm firm, vmFirmConnectionEdit firmConnection);

        /// <summary>
        /// Gets firm id by aliteoId or idTa from KRA database server.
        /// </summary>
        /// <param name="aliteoId">aliteo Id of a firm</param>
        /// <param name="idTa">idTa of a firm</param>
        /// <returns>Firm Id and aliteo Id</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when neither aliteoId or idTa is provided.
        /// </exception>
        public Task<(string firmId, string aliteoId)> GetFirmById(string aliteoId = null, string idTa = null);
    }
}
