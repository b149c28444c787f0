/*
 * Network contract to cancel a running network task, check the internet connection with an
 * optional cancel, and test a list of server addresses, which returns an int.
 */
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Models;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface INetworkService
    {
        void CancelNetworkTask();

        Task CheckInternetConnection(bool canBeCanceled);

        int TestServers(List<ServerAddress> servers);

    }
}
