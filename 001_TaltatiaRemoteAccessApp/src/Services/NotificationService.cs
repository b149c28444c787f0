/*
 * Creates notifications through NotificationFactory and adds them to the shared NotificationStore.
 * Both Show methods return the instance so the caller can pass it to Close later.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services;
internal class NotificationService: INotificationService
{
    private readonly NotificationStore notificationStore;
    private readonly NotificationFactory notificationFactory;

    public NotificationService(NotificationStore notificationStore, NotificationFactory notificationFactory)
    {
        this.notificationStore = notificationStore;
        this.notificationFactory = notificationFactory;
    }

    /// <summary>
    /// The action variant attaches a command and the label for its button.
    /// </summary>
    public vmNotification ShowWithAction(string message, NotificationType notificationType, bool canBeClosed, cmdBase actionCommand, string actionLabel)
    {
        var notification = notificationFactory.CreateWithAction(message, notificationType, canBeClosed, actionCommand, actionLabel);
        notificationStore.Notifications.Add(notification);
        return notification;
    }

    public vmNotification Show(string message, NotificationType notificationType, bool canBeClosed)
    {
        var notification = notificationFactory.Create(message, notificationType, canBeClosed);
        notificationStore.Notifications.Add(notification);
        return notification;
    }

    /// <summary>
    /// Removing only when present makes a second Close, or closing one never added, do nothing.
    /// </summary>
    public void Close(vmNotification notification)
    {
        if(notificationStore.Notifications.Contains(notification))
            notificationStore.Notifications.Remove(notification);
    }
}
