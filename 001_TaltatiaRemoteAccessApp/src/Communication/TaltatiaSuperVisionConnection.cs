/*
 * Manages a supervision TCP connection picked from an ordered list of server addresses and
 * exchanges request and response messages over it. TryConnect walks the list up to four times.
 * TryConnectTcpServer accepts a server only after TestServer's TCP ping succeeds and the client
 * contract initializes, and it records ServerAddress and connectDone. OpenConnectionAndCommunicate
 * and CheckConnectionDone share locker. Each one either connects first, when there is no
 * ServerAddress yet, or re-pings the known server. OpenConnectionAndCommunicate then has doWait
 * run the exchange on a background thread, limited by a countdown in seconds. When
 * CheckConnectionDone ends without a connection, it starts a low-priority background thread that
 * scans the servers once and stores the first one that answers.
 */
using ISTaltatia.Loader.CommunicationCore;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;
using ISTaltatia.Loader.CommunicationCore.Tcp.Client;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

using Serilog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using System.Threading;

using TaltatiaThread = ISTaltatia.Loader.CommunicationCore.TaltatiaThread;

namespace Taltatia.RemoteAccess.App.Communication;

public class TaltatiaSuperVisionConnection : IDisposable
{
    /// <summary>
    /// Candidates in priority order: earlier entries are tried first, and the list is read by index
    /// on every connection attempt.
    /// </summary>
    public List<ServerAddress> Servers;
    public TaltatiaSuperVisionTcpClient TcpSuperVisionClient;
    public ServerAddress ServerAddress;

    public bool ConnectDone
    {
        get => connectDone;
    }
    /// <summary>
    /// Set by a successful TryConnectTcpServer and cleared only by Dispose or a failed TryConnect,
    /// so a stale true stays until the server is re-pinged.
    /// </summary>
    private bool connectDone = false;
    /// <summary>
    /// Stops a second corrector scan from starting while one is in progress; it is read and written
    /// only under locker.
    /// </summary>
    private bool correctConnectionRunning;
    /// <summary>
    /// Counts the servers tried in the current TryConnect pass; AddressInfo collects their
    /// descriptions and error messages for the "not available" error text.
    /// </summary>
    public int AddressCount;
    public string AddressInfo = "";
    /// <summary>
    /// Held by the public connect paths and the corrector thread, so connection state changes one
    /// caller at a time.
    /// </summary>
    private object locker = new object();

    public string ConnectionErrorDescription = string.Empty;
    /// <summary>
    /// Seconds left for doWait; the timer callback decrements it once a second, and the wait ends
    /// when it reaches zero.
    /// </summary>
    internal int waitingSeconds = 15;


    public TaltatiaSuperVisionConnection(List<ServerAddress> servers)
    {
        Servers = servers;
    }

    /// <summary>
    /// Makes up to four passes over Servers in order and returns true at the first server that
    /// connects. For example, with two servers that never answer there are eight
    /// TryConnectTcpServer calls, each with up to five pings, and the result is false. An empty
    /// list also gives false. Each pass resets the client, ServerAddress and the diagnostics, so
    /// AddressInfo describes only the last pass.
    /// </summary>
    public bool TryConnect()
    {
        for (var attempt = 0; attempt < 4; attempt++)
        {
            TcpSuperVisionClient = null;
            ServerAddress = null;
            AddressInfo = "\r\n";
            AddressCount = 0;

            for (var i = 0; i < Servers.Count; i++)
            {
                var server = Servers[i];
                AddressInfo += "\r\n" + server.ToString();
                AddressCount++;

                TcpSuperVisionClient = TryConnectTcpServer(server);
                if (TcpSuperVisionClient != null)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports failure by returning null instead of throwing, whether the ping failed or any later
    /// step threw. On success it also sets ServerAddress and connectDone, which the callers rely
    /// on.
    /// </summary>
    public TaltatiaSuperVisionTcpClient TryConnectTcpServer(ServerAddress serverAddress)
    {
        try
        {
            Log.Debug($"TaltatiaSuperVisionConnection.TryConnectTcpServer begin {serverAddress}");

            if (!TestServer(serverAddress))
                return null;

            var endpoint = TaltatiaTcpClientManager.GetEndpoint(serverAddress, 10);
            var service = new TaltatiaSuperVisionTcpClient(endpoint);

            service.InitializeContract();
            ServerAddress = serverAddress;
            Log.Debug($"TaltatiaSuperVisionConnection.TryConnectTcpServer end {serverAddress}");
            connectDone = true;
            return service;
        }
        catch (ThreadAbortException) { throw; }
        catch (Exception ex)
        {
            Log.Error(ex, $"TaltatiaSuperVisionConnection.TryConnectTcpServer {serverAddress} Error: {ex.Message}");
            TaltatiaTcpShared.Fail("NonvisualLoaderHelper.TryConnect {0}", ex);
            // Appends the error text to the last server's entry, so it shows up in the "not
            // available" message.
            AddressInfo += $" ({ex.Message})";
            return null;
        }
    }

    /// <summary>
    /// Sends one request and returns a non-null response, holding locker for the whole exchange.
    /// With no known server it connects first. With a known server it re-pings it, throws if it is
    /// unreachable, and reconnects only when connectDone is false. Failures reach the caller as an
    /// ApplicationException that keeps the original message and inner exception.
    /// </summary>
    public SuperVisionCommData OpenConnectionAndCommunicate(SuperVisionCommData request)
    {
        lock (locker)
        {
            SuperVisionCommData response = null;
            if (ServerAddress == null)
            {
                try
                {
                    this.connectDone = TryConnect();
                    if (connectDone)
                    {
                        if (TcpSuperVisionClient == null)
                            throw new ApplicationException("TcpDistributionClient is null");
                        response = doWait(15, request);
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
            else
            {
                var isAvailable = TestServer(ServerAddress);
                if (!isAvailable)
                    throw new ApplicationException(String.Format("Server is not pingable on address host '{0}' port '{1}'", ServerAddress.Host, ServerAddress.Port));
                // isAvailable is always true at this point, because the false case has already
                // thrown.
                if (isAvailable && !connectDone)
                    this.connectDone = TryConnect();
                if (isAvailable && connectDone)
                {
                    try
                    {
                        if (TcpSuperVisionClient == null)
                            throw new ApplicationException("TcpDistributionClient is null");
                        response = doWait(15, request);
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }

            // The response is null when connecting failed, doWait ran out of time, or the server
            // returned no data.
            if (response == null)
            {
                if (ServerAddress == null)
                    throw new ApplicationException("Servers are not available");
                throw new ApplicationException(String.Format("Server is not available '{0}' port '{1}'.\r\n\r\nDetails:{2}", ServerAddress.Host, ServerAddress.Port, AddressInfo));
            }

            return response;
        }
    }

    /// <summary>
    /// Runs communicate on a background thread and polls that thread's state until it finishes or
    /// the countdown reaches zero. For example, with WaitingSeconds 15 and a reply after 3 seconds,
    /// the loop exits after about 3 seconds with the reply. On timeout the worker keeps running and
    /// the method returns response as it stands at that moment, so a later reply is not seen.
    /// </summary>
    internal SuperVisionCommData doWait(int WaitingSeconds, SuperVisionCommData request)
    {
        SuperVisionCommData response = null;
        List<Thread> threads = new List<Thread>();
        ManualResetEvent servWH = new ManualResetEvent(false);
        Exception exception = null;
        Thread thread = new Thread(() =>
        {
            SafeExecute(() =>
            {
                communicate(request, out response);
            }, servWH, out exception);
        })
        { Name = "RemoteAccessCommunication", IsBackground = true };
        threads.Add(thread);
        thread.Start();

        // Set before the timer starts, so the first tick counts down from WaitingSeconds.
        this.waitingSeconds = WaitingSeconds;
        using Timer timer = new Timer(countDown, null, 1000, 1000);
        bool ready;
        do
        {
            ready = true;
            foreach (Thread t in threads)
            {
                // A thread in any of these states counts as finished.
                if (t.ThreadState is ThreadState.Stopped or ThreadState.Aborted or ThreadState.Suspended)
                    continue;
                ready = false;
                break;
            }
        } while (!ready && waitingSeconds > 0);

        // An error of communicate, such as the server's own error reply, is captured by the thread.
        if (exception != null)
        {
            // Only the message is carried over; the caught exception's type and stack trace are
            // not kept in the new exception.
            throw new ApplicationException(exception.Message);
        }

        return response;
    }

    private void countDown(object target)
    {
        this.waitingSeconds--;
    }


    /// <summary>
    /// Stores any exception from the action in the out parameter, so it does not escape the worker
    /// thread, where an unhandled exception would end the process. The wait handle is set in every
    /// case.
    /// </summary>
    private void SafeExecute(Action communicate, ManualResetEvent connectionWaitHandle, out Exception exception)
    {
        exception = null;
        try
        {
            communicate();
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            connectionWaitHandle.Set();
        }
    }

    /// <summary>
    /// Uses the shared TcpSuperVisionClient, so a client must already be connected.
    /// </summary>
    private void communicate(SuperVisionCommData request, out SuperVisionCommData response)
    {
        response = TcpSuperVisionClient.ProcessCommunicationWithResponse(request, null);
    }

    /// <summary>
    /// Sends a TestKsw message carrying the request's XML and parses the reply's AppXml into a
    /// KswUserInfo. It returns null when the reply or its XML is empty. Any failure, including an
    /// XML parse error or the server's own error reply, becomes a KswUserInfo with platnost false
    /// and the message in zprava, so callers get a value instead of an exception.
    /// </summary>
    public KswUserInfo? TestKswSid(KswUserRequest req)
    {
        var request = new SuperVisionCommData()
        {
            MessageType = "TestKsw",
            AppXml = req.ToXml(),
            AppXml2 = ""
        };

        KswUserInfo? kswTestResult = null;
        try
        {

            var commData = OpenConnectionAndCommunicate(request);

            if (commData != null)
            {
                var xml = commData.AppXml;

                if (!string.IsNullOrEmpty(xml))
                {
                    var xdoc = new System.Xml.XmlDocument();
                    xdoc.LoadXml(xml);
                    kswTestResult = new KswUserInfo(xdoc);
                }
            }
        }
        catch (ThreadAbortException) { throw; }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, $"TaltatiaSuperVisionConnection.TestKswSid {req} Error: {ex}");
            kswTestResult = new KswUserInfo()
            {
                zprava = ex.Message,
                nazev = "Exception",
                platnost = false
            };
        }
        return kswTestResult;
    }

    [SecurityCritical]
    private void correctConnectionThreadBody()
    {
        ServerAddress serverAddress = null;
        var addressCount = 0;
        bool correctionDone = false;
        try
        {
            lock (locker)
            {
                if (correctConnectionRunning == false)
                {
                    correctConnectionRunning = true;
                    for (int i = 0; i < Servers.Count; i++)
                    {
                        var server = Servers[i];

                        if (server == null)
                            throw new ApplicationException("server is null");

                        // A failed attempt also overwrites the shared client with null.
                        TcpSuperVisionClient = TryConnectTcpServer(server);
                        if (TcpSuperVisionClient != null)
                        {
                            correctionDone = true;
                            serverAddress = server;
                            addressCount++;
                            break;
                        }
                    }
                }
            }
        }
        finally
        {
            lock (locker)
            {
                correctConnectionRunning = false;
                if (correctionDone)
                {
                    ServerAddress = serverAddress;
                    AddressInfo += "\r\n" + serverAddress.ToString();
                    // This is always 1, since the counter is incremented only just before the
                    // break.
                    AddressCount = addressCount;
                }
            }
        }

    }

    /// <summary>
    /// Tries a TCP ping up to five times and returns true at the first success. The first four
    /// pings pass a 500 timeout argument and the fifth passes 4000. Each failure is logged, and the
    /// next attempt follows at once.
    /// </summary>
    public static bool TestServer(ServerAddress sa)
    {
        var ok = false;
        for (var i = 0; i < 5; i++)
        {
            try
            {
                ClientHelper.ServerIsTcpPingable(sa.Host, sa.Port, i == 4 ? 4000 : 500);
                ok = true;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                Log.Error(ex, $"TaltatiaSuperVisionConnection.TestServer - Failed to connect to server {sa.Host}:{sa.Port}");
                continue;
            }
            break;
        }
        return ok;
    }

    /// <summary>
    /// Makes sure a connection exists in the same way OpenConnectionAndCommunicate does, but sends
    /// nothing. It returns true only when a client is ready. Errors are not thrown to the caller:
    /// the outer catch stores the full exception text in ConnectionErrorDescription and returns
    /// false. Whenever the result is false, the finally block starts a corrector thread, so each
    /// failing call starts another one.
    /// </summary>
    public bool CheckConnectionDone()
    {
        var connectionDone = false;
        try
        {
            lock (locker)
            {
                if (ServerAddress == null)
                {
                    try
                    {
                        this.connectDone = TryConnect();
                        if (connectDone)
                        {
                            if (TcpSuperVisionClient == null)
                            {
                                connectionDone = false; throw new ApplicationException("TcpDistributionClient is null");
                            }
                            connectionDone = true;
                        }
                        else
                        {
                            // The message lists host and port of every configured server.
                            throw new ApplicationException($"Can not connect to any servers in [{string.Join(",", Servers.Select(s => $"{s.Host}:{s.Port},").ToArray())}]");
                        }
                    }
                    catch (Exception ex)
                    {
                        connectionDone = false;
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
                else
                {
                    var isAvailable = TestServer(ServerAddress);
                    if (!isAvailable)
                    {
                        connectionDone = false;
                        throw new ApplicationException(String.Format("Server is not pingable on address host '{0}' port '{1}'", ServerAddress.Host, ServerAddress.Port));
                    }
                    if (isAvailable && !connectDone)
                        this.connectDone = TryConnect();
                    if (isAvailable && connectDone)
                    {
                        try
                        {
                            if (TcpSuperVisionClient == null)
                            {
                                connectionDone = false; throw new ApplicationException("TcpDistributionClient is null");
                            }
                            connectionDone = true;
                        }
                        catch (Exception ex)
                        {
                            connectionDone = false;
                            throw new ApplicationException(ex.Message, ex);
                        }
                    }
                }
                // Returning inside the lock still runs the finally block below with the final
                // connectionDone value.
                return connectionDone;
            }
        }
        catch (Exception ex)
        {
            this.ConnectionErrorDescription = ex.ToString();
            return connectionDone;
        }
        finally
        {
            if (!connectionDone)
            {
                // The corrector thread looks for a server that answers in the background.
                TaltatiaThread corrector = new TaltatiaThread(new System.Threading.ThreadStart(correctConnectionThreadBody), "TaltatiaDistributionConnection CorrectConnectionThread");
                corrector.IsBackground = true;
                corrector.Priority = ThreadPriority.Lowest;
                corrector.Start();
            }
        }
    }

    /// <summary>
    /// Disconnects only after a successful connect. ServerAddress and the client reference are
    /// kept, so a later request re-pings the old server and runs TryConnect again, because
    /// connectDone is now false.
    /// </summary>
    public void Dispose()
    {
        if (!connectDone) return;
        TcpSuperVisionClient?.DisconnectContract();
        connectDone = false;
    }

}
