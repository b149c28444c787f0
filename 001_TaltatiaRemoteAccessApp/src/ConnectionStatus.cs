/*
 * Four connection lifecycle states, numbered implicitly from zero to three in the order declared.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum ConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }
}
