/*
 * Creates notification view models, with or without an extra action command and its label. The
 * close command is resolved from the service provider on first use and reused for every
 * notification this factory creates.
 */
using Taltatia.RemoteAccess.App.Commands;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class NotificationFactory
{
    private readonly IServiceProvider serviceProvider;

    private cmdNotificationClose? cmdNotificationClose;

    public NotificationFactory(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public vmNotification Create(string message, NotificationType type, bool canBeClosed)
    {
        if (cmdNotificationClose == null)
        {
            cmdNotificationClose = serviceProvider.GetRequiredService<cmdNotificationClose>();
        }

        return new vmNotification(message, type, canBeClosed, cmdNotificationClose);
    }

    /// <summary>
    /// Works like Create but also passes the action command and its label. Both methods share the
    /// one cached close command.
    /// </summary>
    public vmNotification CreateWithAction(string message, NotificationType type, bool canBeClosed, cmdBase actionCommand, string actionLabel)
    {
        if (cmdNotificationClose == null)
        {
            cmdNotificationClose = serviceProvider.GetRequiredService<cmdNotificationClose>();
        }

        return new vmNotification(message, type, canBeClosed, cmdNotificationClose, actionCommand, actionLabel);
    }
}
