/*
 * Dismisses a notification by removing it from the shared notification store's collection.
 */
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using System;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdNotificationClose : cmdBase
{
    private readonly NotificationStore notificationStore;

    public cmdNotificationClose(NotificationStore notificationStore)
    {
        this.notificationStore = notificationStore;
    }

    public override void Execute(object? parameter)
    {
        // Only a vmNotification parameter is accepted. Null or any other type throws
        // ArgumentException before the store is touched.
        if (parameter is not vmNotification n)
        {
            throw new ArgumentException("cmdNotificationClose requires CommandParameter of type vmNotification", nameof(parameter));
        }

        notificationStore.Notifications.Remove(n);
    }
}
