/*
 * Builds firm-connection view models, their edit wrappers and the collection that holds them.
 * Create wraps a listing model, CreateEmpty makes a blank connection for a firm, and the Edit
 * methods wrap either one in a vmFirmConnectionEdit. The connect and external-note commands are
 * resolved on first need and cached, so all firm connections from one factory share them, just as
 * they share the injected favourites options.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Options;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class FirmConnectionFactory
{
    private readonly IServiceProvider serviceProvider;
    private readonly IWritableOptions<Favourites> favourites;

    private cmdFirmConnectionConnect? cmdFirmConnectionConnect;
    private cmdExternalNoteShow? cmdExternalNoteShow;

    public FirmConnectionFactory(IServiceProvider serviceProvider, IWritableOptions<Favourites> favourites)
    {
        this.serviceProvider = serviceProvider;
        this.favourites = favourites;
    }

    public vmFirmConnection Create(vmFirm firm, FirmConnectionListingModel firmConnection, bool isFavourite)
    {
        if (cmdFirmConnectionConnect == null)
        {
            cmdFirmConnectionConnect = serviceProvider.GetRequiredService<cmdFirmConnectionConnect>();
        }
        if (cmdExternalNoteShow == null)
        {
            cmdExternalNoteShow = serviceProvider.GetRequiredService<cmdExternalNoteShow>();
        }

        // The commands are assigned in the initializer, which runs after the constructor, so the
        // vmFirmConnection constructor cannot yet see them.
        return new vmFirmConnection(firm, firmConnection, isFavourite, favourites) { ConnectCommand = cmdFirmConnectionConnect, ShowExternalNoteCommand = cmdExternalNoteShow };
    }

    public vmFirmConnection CreateEmpty(vmFirm firm)
    {
        if (cmdFirmConnectionConnect == null)
        {
            cmdFirmConnectionConnect = serviceProvider.GetRequiredService<cmdFirmConnectionConnect>();
        }
        if (cmdExternalNoteShow == null)
        {
            cmdExternalNoteShow = serviceProvider.GetRequiredService<cmdExternalNoteShow>();
        }

        return new vmFirmConnection(firm, favourites) { ConnectCommand = cmdFirmConnectionConnect, ShowExternalNoteCommand = cmdExternalNoteShow };
    }

    public vmFirmConnectionEdit CreateEdit(vmFirmConnection firmConnection)
    {
        return new vmFirmConnectionEdit(firmConnection);
    }

    public vmFirmConnectionEdit CreateEmptyEdit(vmFirm firm)
    {
        // Going through CreateEmpty rather than the constructor means the blank connection still
        // gets both cached commands.
        return CreateEdit(CreateEmpty(firm));
    }

    public vmFirmConnections CreateCollection()
    {
        if (cmdFirmConnectionConnect == null)
        {
            cmdFirmConnectionConnect = serviceProvider.GetRequiredService<cmdFirmConnectionConnect>();
        }

        // The collection is given this factory itself, the shared connect command and favourites;
        // the external-note command is not resolved on this path.
        return new vmFirmConnections(this, cmdFirmConnectionConnect, favourites);
    }
}
