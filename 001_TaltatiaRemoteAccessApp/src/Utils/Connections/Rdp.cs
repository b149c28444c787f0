using System.Security;
using System.Windows;
using AxMSTSCLib;
using Taltatia.RemoteAccess.App.Host;

namespace Taltatia.RemoteAccess.App.Utils.Connections;

/// <summary>
/// A remote desktop session in the RDP control, hosted in a WPF container like ExeInternal's panel.
/// The session starts once the container is loaded, at the container's size. RdpMode decides how the
/// view follows size changes: Reconnect asks the server for the new size on each redraw, Resize
/// scales the desktop to the control, Scrollbars keeps the size and scrolls.
/// </summary>
internal class Rdp
{
    private readonly TaltatiaWindowsFormsContainer container = new();
    private readonly RdpControl rdpControl = new();
    private readonly RdpMode mode;
    private readonly string username;
    private readonly string domain;
    private readonly string ip;
    private readonly int? port;
    private readonly SecureString password;
    private ConnectionStatus connectionStatus;
    private bool connectWhenLoaded;

    public object DisplayContent => container;

    /// <summary>
    /// Empty when the session ended because this side asked for it.
    /// </summary>
    public string DisconnectedReason { get; private set; } = "";

    public event Action<ConnectionStatus>? ConnectionStatusChanged;
    public event Action? Loaded;

    public Rdp(string username, string domain, string ip, int? port, SecureString password, RdpMode mode)
    {
        this.username = username;
        this.domain = domain;
        this.ip = ip;
        this.port = port;
        this.password = password;
        this.mode = mode;

        container.Child = rdpControl;
        container.Loaded += OnContainerLoaded;
        rdpControl.OnConnecting += (sender, e) => SetStatus(ConnectionStatus.Connecting);
        rdpControl.OnConnected += (sender, e) => SetStatus(ConnectionStatus.Connected);
        rdpControl.OnDisconnected += OnRdpDisconnected;
    }

    private void OnContainerLoaded(object sender, RoutedEventArgs e)
    {
        if (connectWhenLoaded)
        {
            connectWhenLoaded = false;
            StartSession();
        }

        Loaded?.Invoke();
    }

    /// <summary>
    /// The control takes its settings only once it is sited, so a session asked for before the
    /// container is loaded starts when it is.
    /// </summary>
    public void Connect()
    {
        if (connectionStatus != ConnectionStatus.Disconnected)
        {
            return;
        }

        SetStatus(ConnectionStatus.Connecting);
        if (container.IsLoaded)
        {
            StartSession();
        }
        else
        {
            connectWhenLoaded = true;
        }
    }

    private void StartSession()
    {
        DisconnectedReason = "";
        rdpControl.Server = ip;
        rdpControl.Domain = domain;
        rdpControl.UserName = username;
        if (port.HasValue)
        {
            rdpControl.AdvancedSettings9.RDPPort = port.Value;
        }

        rdpControl.AdvancedSettings9.ClearTextPassword = password.ConvertToString();
        rdpControl.AdvancedSettings9.SmartSizing = mode == RdpMode.Resize;
        rdpControl.DesktopWidth = (int)container.ActualWidth;
        rdpControl.DesktopHeight = (int)container.ActualHeight;
        rdpControl.Connect();
    }

    public void Disconnect()
    {
        if (connectionStatus != ConnectionStatus.Connected)
        {
            return;
        }

        SetStatus(ConnectionStatus.Disconnecting);
        rdpControl.Disconnect();
    }

    public void Redraw()
    {
        if (mode == RdpMode.Reconnect && rdpControl.Connected == 1)
        {
            rdpControl.Reconnect((uint)container.ActualWidth, (uint)container.ActualHeight);
            return;
        }

        rdpControl.Invalidate();
    }

    private void OnRdpDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
    {
        // A session ended from the other side passes through Disconnecting too, so listeners see
        // the same sequence as after Disconnect.
        if (connectionStatus != ConnectionStatus.Disconnecting)
        {
            DisconnectedReason = rdpControl.GetErrorDescription((uint)e.discReason, 0);
            SetStatus(ConnectionStatus.Disconnecting);
        }

        SetStatus(ConnectionStatus.Disconnected);
    }

    private void SetStatus(ConnectionStatus status)
    {
        if (connectionStatus == status)
        {
            return;
        }

        connectionStatus = status;
        ConnectionStatusChanged?.Invoke(status);
    }
}
