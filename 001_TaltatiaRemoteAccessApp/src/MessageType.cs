/*
 * Message kinds INFO, ERROR and CONFIRM, numbered implicitly 0 to 2; INFO is the default.
 */
namespace Taltatia.RemoteAccess.App
{
    enum MessageType
    {
        INFO,
        ERROR,
        CONFIRM
    }
}
