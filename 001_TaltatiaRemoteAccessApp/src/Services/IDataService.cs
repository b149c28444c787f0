/*
 * Async data contract for firms, their connections, logged users and details, keyed by a string
 * firm id, along with deleting and saving connections. Connection ids are long values. The
 * connection detail lookup also takes a Status, an assistance number and a string connection id,
 * and saving takes the firm NDA flag, the listing and detail models, and a new-connection flag.
 */
using Taltatia.RemoteAccess.App.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IDataService
    {
        Task<IEnumerable<FirmListingModel>> GetFirmsAsync();

        Task<IEnumerable<FirmConnectionListingModel>> GetConnectionsAsync(string firmId);

        Task<IEnumerable<LoggedUserModel>> GetLoggedUsersAsync(string firmId);

        Task<FirmDetailModel> GetFirmDetailAsync(string firmId);

        Task<FirmConnectionDetailModel> GetConnectionDetailAsync(string firmId, long firmConnectionId, Status status, string assistanceNumber, string connectionId);

        Task DeleteConnectionAsync(string firmId, long connectionId);

        Task SaveConnectionAsync(string firmId, bool firmNda, FirmConnectionListingModel listingModel, FirmConnectionDetailModel detailModel, bool newConnection);

        /// <summary>
        /// Takes an aliteo id and an idTa and returns a named tuple of firm id and aliteo id.
        /// </summary>
        public Task<(string firmId, string aliteoId)> GetFirmIdByIdAsync(string aliteoId, string idTa);
    }
}
