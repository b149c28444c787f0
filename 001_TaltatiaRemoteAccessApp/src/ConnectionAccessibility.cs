/*
 * Connection accessibility kinds with explicit values; no member uses 80, so PART=70 is followed
 * by OST=90.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum ConnectionAccessibility
    {
        WEB = 10,
        KSW = 20,
        VPN24 = 30,
        VPN = 40,
        FIRM = 50,
        HOST = 60,
        PART = 70,
        OST = 90
    }
}
