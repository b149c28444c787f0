/*
 * RDP display modes Reconnect, Resize and Scrollbars, numbered implicitly from zero, so Reconnect
 * is the default.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum RdpMode
    {
        Reconnect,
        Resize,
        Scrollbars
    }
}
