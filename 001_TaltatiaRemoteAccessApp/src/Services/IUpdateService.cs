/*
 * Loads update information asynchronously, then attempts an update and reports success as a bool.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IUpdateService
    {
        Task LoadUpdateInfo();

        Task<bool> TryUpdate();
    }
}
