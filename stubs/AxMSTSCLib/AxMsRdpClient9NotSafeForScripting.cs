// Stand-in for the RDP ActiveX wrapper AxMSTSCLib.AxMsRdpClient9NotSafeForScripting (the mstscax COM
// control, which `dotnet build` can't wrap). A plain WinForms control with the members the App's
// Rdp wrapper calls: it opens no remote session, connecting raises the connecting and connected
// events and disconnecting raises the disconnected event with a reason.
using System;
using System.Windows.Forms;

namespace AxMSTSCLib;

public class AxMsRdpClient9NotSafeForScripting : Control
{
    public string Server { get; set; } = "";
    public string Domain { get; set; } = "";
    public string UserName { get; set; } = "";
    public int DesktopWidth { get; set; }
    public int DesktopHeight { get; set; }
    public MSTSCLib.IMsRdpClientAdvancedSettings8 AdvancedSettings9 { get; } = new AdvancedSettings();

    /// <summary>
    /// 1 while connected, 0 otherwise.
    /// </summary>
    public short Connected { get; private set; }

    public event EventHandler? OnConnecting;
    public event EventHandler? OnConnected;
    public event IMsTscAxEvents_OnDisconnectedEventHandler? OnDisconnected;

    public void Connect()
    {
        OnConnecting?.Invoke(this, EventArgs.Empty);
        Connected = 1;
        OnConnected?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Reason 1 is a disconnect asked for on this side.
    /// </summary>
    public void Disconnect()
    {
        Connected = 0;
        OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(1));
    }

    public void Reconnect(uint width, uint height)
    {
        DesktopWidth = (int)width;
        DesktopHeight = (int)height;
    }

    public string GetErrorDescription(uint disconnectReason, uint extendedDisconnectReason)
    {
        return $"Disconnected (reason {disconnectReason}, {extendedDisconnectReason})";
    }

    private class AdvancedSettings : MSTSCLib.IMsRdpClientAdvancedSettings8
    {
        public int RDPPort { get; set; } = 3389;
        public string ClearTextPassword { get; set; } = "";
        public bool SmartSizing { get; set; }
    }
}

public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);

public class IMsTscAxEvents_OnDisconnectedEvent
{
    public int discReason;

    public IMsTscAxEvents_OnDisconnectedEvent(int discReason)
    {
        this.discReason = discReason;
    }
}
