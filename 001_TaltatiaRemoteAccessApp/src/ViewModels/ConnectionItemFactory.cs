/*
 * Creates vmConnectionItem instances, each with a filter and five item commands. The commands are
 * resolved from the service provider on first use and cached in fields, so every item made by one
 * factory instance receives the same command objects.
 */
using Taltatia.RemoteAccess.App.Commands;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class ConnectionItemFactory
{
    private readonly IServiceProvider serviceProvider;

    private cmdConnectionItemAdd? cmdConnectionItemAdd;
    private cmdConnectionItemClose? cmdConnectionItemClose;
    private cmdConnectionItemPopout? cmdConnectionItemPopout;
    private cmdConnectionItemSelect? cmdConnectionItemSelect;
    private cmdConnectionItemRedraw? cmdConnectionItemRedraw;

    public ConnectionItemFactory(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public vmConnectionItem Create()
    {
        // Create asks the provider for a vmFilter on every call and delegates to CreateWithFilter;
        // whether that filter is a new object depends on how vmFilter is registered.
        return CreateWithFilter(serviceProvider.GetRequiredService<vmFilter>());
    }

    public vmConnectionItem CreateWithFilter(vmFilter filter)
    {
        // GetRequiredService throws if a command type is not registered, and the field then stays
        // null, so the next call tries again.
        if (cmdConnectionItemAdd == null)
        {
            cmdConnectionItemAdd = serviceProvider.GetRequiredService<cmdConnectionItemAdd>();
        }
        if (cmdConnectionItemClose == null)
        {
            cmdConnectionItemClose = serviceProvider.GetRequiredService<cmdConnectionItemClose>();
        }
        if (cmdConnectionItemPopout == null)
        {
            cmdConnectionItemPopout = serviceProvider.GetRequiredService<cmdConnectionItemPopout>();
        }
        if (cmdConnectionItemSelect == null)
        {
            cmdConnectionItemSelect = serviceProvider.GetRequiredService<cmdConnectionItemSelect>();
        }
        if (cmdConnectionItemRedraw == null)
        {
            cmdConnectionItemRedraw = serviceProvider.GetRequiredService<cmdConnectionItemRedraw>();
        }

        return new vmConnectionItem(filter, cmdConnectionItemAdd, cmdConnectionItemClose, cmdConnectionItemPopout, cmdConnectionItemSelect, cmdConnectionItemRedraw);
    }
}
