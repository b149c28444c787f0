using Taltatia.RemoteAccess.App.Stores.Base;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// The firms the logged-in user may reach, as last loaded from the server.
/// </summary>
internal class FirmStore : StoreBase
{
    public IEnumerable<vmFirm> Firms { get; private set; } = new List<vmFirm>();

    public void Update(IEnumerable<vmFirm> firms)
    {
        Firms = firms.ToList();
        OnPropertyChanged(nameof(Firms));
    }
}
