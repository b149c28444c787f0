using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// External programs started by a connection and still running, so that closing the app and the
/// logout records can reach them.
/// </summary>
internal class ConnectionStore
{
    public List<vmExeExternalConnection> ActiveExternalConnections { get; } = new();
}
