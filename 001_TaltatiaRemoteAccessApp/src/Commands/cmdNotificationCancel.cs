/*
 * Cancels the running network task when executed.
 */
using Taltatia.RemoteAccess.App.Services;
using System;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdNotificationCancel : cmdBase
{
    private readonly Func<INetworkService> networkServiceFactory;
    private INetworkService? networkService;

    public cmdNotificationCancel(Func<INetworkService> networkServiceFactory)
    {
        this.networkServiceFactory = networkServiceFactory;
    }

    public override void Execute(object? parameter)
    {
        // The service comes from the factory on the first execution only and is kept afterwards,
        // so every later cancel goes to that same instance.
        networkService ??= networkServiceFactory.Invoke();

        networkService.CancelNetworkTask();
    }
}
