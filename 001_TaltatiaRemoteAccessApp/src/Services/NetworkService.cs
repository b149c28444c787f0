/*
 * Tracks internet reachability in static state shared by all instances and tells subscribers when
 * it changes. CheckInternetConnection pings a configured address until it answers, showing a
 * warning while it fails and rechecking every five seconds. The cancellable form can be stopped
 * through CancelNetworkTask. TestServers separately probes a server list over TCP and reports the
 * first one that accepts a connection.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.ViewModels;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;
using Microsoft.Extensions.Configuration;

namespace Taltatia.RemoteAccess.App.Services;
internal class NetworkService : INetworkService
{
    public static event Action? NetworkAvailabilityChanged;

    /// <summary>
    /// The setter raises NetworkAvailabilityChanged only on an actual change, so writing the same
    /// value again notifies nobody.
    /// </summary>
    public static bool IsNetworkAvailable
    {
        get { return isNetworkAvailable; }
        set
        {
            if (isNetworkAvailable == value)
                return;

            isNetworkAvailable = value;
            NetworkAvailabilityChanged?.Invoke();
        }
    }

    private static bool isNetworkAvailable = true;

    private readonly INotificationService notificationService;
    private readonly string checkAddress;
    private cmdNotificationCancel cancelCommand;
    private const int CHECK_DELAY = 5000;
    private vmNotification? notification;
    private CancellationTokenSource? cts;

    public NetworkService(INotificationService notificationService, cmdNotificationCancel cancelCommand, IConfiguration configuration)
    {
        this.notificationService = notificationService;
        // The address pinged to tell whether the internet is there.
        this.checkAddress = configuration.GetValue("NetworkCheckAddress", "8.8.8.8")!;
        this.cancelCommand = cancelCommand;
        // The event is static, so a change made anywhere through IsNetworkAvailable reaches this
        // instance.
        NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
    }

    /// <summary>
    /// Only the change to available has an effect: it closes this instance's warning and disposes
    /// its token source, so the next cancellable check creates a new one.
    /// </summary>
    private void OnNetworkAvailabilityChanged()
    {
        if(IsNetworkAvailable)
        {
            if (notification is not null)
            {
                notificationService.Close(notification);
                notification = null;
            }

            cts?.Dispose();
            cts = null;
        }
    }

    /// <summary>
    /// Setting availability to true closes the warning through OnNetworkAvailabilityChanged and
    /// disposes the token source.
    /// </summary>
    public void CancelNetworkTask()
    {
        cts?.Cancel(false);
        IsNetworkAvailable = true;
    }

    public async Task CheckInternetConnection(bool canBeCanceled)
    {
        bool status;
        // Each pass pings with a 6000 ms timeout; a failed status or any exception counts as
        // unreachable.
        do
        {
            try
            {
                using (var ping = new Ping())
                {
                    var reply = await ping.SendPingAsync(checkAddress, 6000);
                    status = reply.Status == IPStatus.Success;

                    if(status)
                    {
                        if (notification is not null)
                        {
                            notificationService.Close(notification);
                            notification = null;
                        }

                        IsNetworkAvailable = true;
                        break;
                    }
                }
            }
            catch
            {
                status = false;
            }

            // The warning is created only on a failed pass while none is open, so later passes
            // reuse it.
            if (notification is null)
            {
                if(canBeCanceled)
                {
                    notification = notificationService.ShowWithAction(Resources.Localization.notification_internetNotAvailable, NotificationType.WARNING, false, cancelCommand, Resources.Localization.btn_cancelAction);
                }
                else
                {
                    notification = notificationService.Show(Resources.Localization.notification_internetNotAvailable, NotificationType.WARNING, false);
                }
            }

            if(canBeCanceled)
            {
                cts ??= new CancellationTokenSource();
                // On every failed pass availability is set to false; cancelling the token through
                // CancelNetworkTask ends the five second wait early with a TaskCanceledException.
                IsNetworkAvailable = status;

                await Task.Delay(CHECK_DELAY, cts.Token);
                cts.Token.ThrowIfCancellationRequested();
            }
            else
            {
                IsNetworkAvailable = status;
                await Task.Delay(CHECK_DELAY);
            }
        }
        while (!status);
    }

    public int TestServers(List<ServerAddress> servers)
    {
        // All probes run at once and results are taken in completion order, so the answer is the
        // first server to connect, not the first in the list.
        var serverTasks = servers.Select(s => Task.Run(() => CheckConnection(s.Host, s.Port))).ToArray();
        var availabilityTasks = serverTasks;

        while (availabilityTasks.Length > 0)
        {
            var finishedTaskIndex = Task.WaitAny(availabilityTasks);

            // IndexOf on the original array maps the finished task back to its server. For
            // example, with servers A, B and C, if C fails first and B then connects, the result
            // is 1; with all failing or an empty list it is -1.
            if (availabilityTasks[finishedTaskIndex].Result)
                return Array.IndexOf(serverTasks, availabilityTasks[finishedTaskIndex]);

            var remainingTasks = availabilityTasks.ToList();
            remainingTasks.RemoveAt(finishedTaskIndex);
            availabilityTasks = remainingTasks.ToArray();
        }

        return -1;
    }

    public static bool CheckConnection(string uri, int port)
    {
        try
        {
            // A connection that opens counts as reachable and is closed at once; a SocketException
            // counts as unreachable.
            using var _ = new TcpClient(uri, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
