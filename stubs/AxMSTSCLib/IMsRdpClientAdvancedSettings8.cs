// Stand-in for the RDP ActiveX type library's advanced settings interface (see
// AxMsRdpClient9NotSafeForScripting.cs): only the settings the App's Rdp wrapper sets.
namespace MSTSCLib;

public interface IMsRdpClientAdvancedSettings8
{
    int RDPPort { get; set; }
    string ClearTextPassword { get; set; }
    bool SmartSizing { get; set; }
}
