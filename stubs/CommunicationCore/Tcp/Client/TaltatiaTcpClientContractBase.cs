// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Net.Sockets;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Client;

/// <summary>
/// One TCP connection for request/reply frames. Connecting uses the endpoint's timeout, sending
/// and receiving the constructor's. A failed exchange closes the connection (the stream is then
/// out of step); InitializeContract opens a new one.
/// </summary>
public abstract class TaltatiaTcpClientContractBase<TContract> where TContract : ITaltatiaTcpContractBase
{
    private readonly ITaltatiaEndpoint endpoint;
    private readonly int timeoutSeconds;
    private readonly object sync = new object();
    private TcpClient client;

    protected TaltatiaTcpClientContractBase(ITaltatiaEndpoint endpoint, int timeoutSeconds)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        this.endpoint = endpoint;
        this.timeoutSeconds = timeoutSeconds;
    }

    // Opens the connection, replacing an open one; throws on failure.
    public void InitializeContract()
    {
        lock (sync)
        {
            DisconnectContract();
            client = ClientHelper.Connect(endpoint.Host, endpoint.Port, endpoint.TimeoutSeconds * 1000);
            client.NoDelay = true;
            client.SendTimeout = client.ReceiveTimeout = Math.Max(0, timeoutSeconds * 1000);
        }
    }

    public void DisconnectContract()
    {
        lock (sync)
        {
            client?.Dispose();
            client = null;
        }
    }

    // Sends one request frame and reads the reply frame; null on success, else an error text.
    protected string SendWithResponse(TaltatiaByteArray request, byte operation, out TaltatiaByteArray response, out byte responseOperation)
    {
        response = null;
        responseOperation = 0;
        lock (sync)
        {
            if (client == null)
            {
                return "SendWithResponse: not connected";
            }
            string err;
            try
            {
                TaltatiaTcpFrame.Write(client.GetStream(), operation, request);
                if (TaltatiaTcpFrame.Read(client.GetStream(), out responseOperation, out response))
                {
                    return null;
                }
                err = "SendWithResponse: connection closed by the server";
            }
            catch (IOException ex) when (ex.InnerException is SocketException { SocketErrorCode: SocketError.TimedOut })
            {
                err = $"SendWithResponse: no reply within {timeoutSeconds} s";
            }
            catch (Exception ex) when (ex is IOException or InvalidDataException or SocketException or InvalidOperationException)
            {
                err = "SendWithResponse: " + ex.Message;
            }
            DisconnectContract();
            return err;
        }
    }
}
