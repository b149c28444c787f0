/*
 * Shows a notification that may be closable and may carry an action command with a label; it
 * returns the view model that Close later takes.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface INotificationService
    {
        vmNotification Show(string message, NotificationType notificationType, bool canBeClosed);

        vmNotification ShowWithAction(string message, NotificationType notificationType, bool canBeClosed, cmdBase actionCommand, string actionLabel);

        void Close(vmNotification notification);
    }
}
