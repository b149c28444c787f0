// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Net;
using System.Net.Sockets;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Server;

/// <summary>
/// One connection accepted by TaltatiaTcpServer.
/// </summary>
public class TaltatiaTcpConnectedSocket
{
    internal TaltatiaTcpConnectedSocket(TcpClient client)
    {
        Client = client;
        RemoteEndPoint = client.Client.RemoteEndPoint;
    }

    public EndPoint RemoteEndPoint { get; }

    internal TcpClient Client { get; }
}
