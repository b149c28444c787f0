/*
 * Declares a TCP contract with one operation, which takes a SuperVisionCommData request and the
 * connected socket and returns a SuperVisionCommData reply; the enum numbers that operation.
 */
using ISTaltatia.Loader.CommunicationCore.Tcp.Server;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

namespace Taltatia.RemoteAccess.App.Communication
{
    public enum TaltatiaSuperVisionTcpContractMethodsEnum
    {
        /// <summary>
        /// Uses the same name as the contract method below; this is the enum's only member.
        /// </summary>
        ProcessCommunicationWithResponse = 1,
    }

    /// <summary>
    /// Remote service contract definition for Client-Service communication.
    /// </summary>
    public interface ITaltatiaSuperVisionTcpContract : ITaltatiaTcpContractBase
    {
        SuperVisionCommData ProcessCommunicationWithResponse(SuperVisionCommData commData, TaltatiaTcpConnectedSocket connectedSocket);
    }
}
