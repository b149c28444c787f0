/*
 * Picks the close command for a view model: a home view model gets the home close command, and any
 * other, including none at all, gets the login one.
 */
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Taltatia.RemoteAccess.App.Commands.Factories;

internal class AppCloseCommandFactory
{
    private readonly IServiceProvider serviceProvider;
    private NavigationStore? navigationStore;

    private cmdAppCloseLogin? cmdAppCloseLogin;
    private cmdAppCloseHome? cmdAppCloseHome;

    public AppCloseCommandFactory(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public cmdBaseAsync GetCommand(vmBase? currentViewModel = null)
    {
        // With no argument, the navigation store's current view model decides. The store and each
        // command are resolved on first use and cached, so repeat calls return the same instances.
        if (currentViewModel is null)
        {
            navigationStore ??= serviceProvider.GetRequiredService<NavigationStore>();
            currentViewModel = navigationStore.CurrentViewModel;
        }

        if (currentViewModel is vmHome)
        {
            return cmdAppCloseHome ??= serviceProvider.GetRequiredService<cmdAppCloseHome>();
        }

        return cmdAppCloseLogin ??= serviceProvider.GetRequiredService<cmdAppCloseLogin>();
    }
}
