/*
 * Client contract with an async login attempt from a login view model that yields success, and an
 * async request-reply exchange of SuperVisionCommData.
 */
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.ViewModels;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IClientService
    {
        Task<bool> TryLogIn(vmLogin login);

        Task<SuperVisionCommData> Communicate(SuperVisionCommData requestData);
    }
}
