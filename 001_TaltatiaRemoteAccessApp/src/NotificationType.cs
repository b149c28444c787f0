/*
 * Notification kinds INFO, ERROR and WARNING, numbered implicitly 0 to 2; INFO is the default.
 */
namespace Taltatia.RemoteAccess.App
{
    enum NotificationType
    {
        INFO,
        ERROR,
        WARNING
    }
}
