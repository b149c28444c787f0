/*
 * Connection types with explicit values; no member uses 30, which falls between RDP and HTML.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum ConnectionType
    {
        TALTATIA = 10,
        RDP = 20,        
        HTML = 40,
        TXT = 50,
        EXE = 60
    }
}
