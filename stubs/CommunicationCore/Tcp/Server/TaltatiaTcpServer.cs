// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Server;

/// <summary>
/// Accepts connections in the background and serves each on its own task: for every request
/// frame it calls the handler and writes its reply frame, until the client closes. A handler
/// exception is logged and closes only that connection.
/// </summary>
public class TaltatiaTcpServer
{
    private readonly IPAddress address;
    private readonly Func<byte, TaltatiaByteArray, TaltatiaTcpConnectedSocket, (byte operation, TaltatiaByteArray response)> handler;
    private readonly ConcurrentDictionary<TaltatiaTcpConnectedSocket, bool> connections = new();
    private TcpListener listener;
    private CancellationTokenSource stopping;

    public TaltatiaTcpServer(IPAddress address, int port, Func<byte, TaltatiaByteArray, TaltatiaTcpConnectedSocket, (byte operation, TaltatiaByteArray response)> handler)
    {
        ArgumentNullException.ThrowIfNull(address);
        ArgumentNullException.ThrowIfNull(handler);
        this.address = address;
        Port = port;
        this.handler = handler;
    }

    // The requested port; once started, the bound one (so port 0 can be used).
    public int Port { get; private set; }

    public void Start()
    {
        if (listener != null)
        {
            return;
        }
        listener = new TcpListener(address, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        stopping = new CancellationTokenSource();
        _ = AcceptLoop(listener, stopping.Token);
        TaltatiaTcpShared.Info("TaltatiaTcpServer: listening on {0}:{1}", address, Port);
    }

    // Stops accepting and closes the open connections.
    public void Stop()
    {
        if (listener == null)
        {
            return;
        }
        stopping.Cancel();
        listener.Stop();
        listener = null;
        foreach (TaltatiaTcpConnectedSocket connection in connections.Keys)
        {
            connection.Client.Dispose();
        }
    }

    private async Task AcceptLoop(TcpListener tcpListener, CancellationToken token)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await tcpListener.AcceptTcpClientAsync(token);
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                if (!token.IsCancellationRequested)
                {
                    TaltatiaTcpShared.Fail("TaltatiaTcpServer: accept failed {0}", ex);
                }
                return;
            }
            var connection = new TaltatiaTcpConnectedSocket(client);
            connections[connection] = true;
            _ = Task.Factory.StartNew(() => Serve(connection, token), TaskCreationOptions.LongRunning);
        }
    }

    private void Serve(TaltatiaTcpConnectedSocket connection, CancellationToken token)
    {
        try
        {
            NetworkStream stream = connection.Client.GetStream();
            while (TaltatiaTcpFrame.Read(stream, out byte operation, out TaltatiaByteArray request))
            {
                (byte replyOperation, TaltatiaByteArray reply) = handler(operation, request, connection);
                TaltatiaTcpFrame.Write(stream, replyOperation, reply);
            }
        }
        catch (Exception ex)
        {
            if (!token.IsCancellationRequested)
            {
                TaltatiaTcpShared.Fail("TaltatiaTcpServer: closing connection " + connection.RemoteEndPoint + " after an error: {0}", ex);
            }
        }
        finally
        {
            connections.TryRemove(connection, out _);
            connection.Client.Dispose();
        }
    }
}
