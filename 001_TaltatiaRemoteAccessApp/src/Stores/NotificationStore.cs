using System.Collections.ObjectModel;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Stores;

/// <summary>
/// Notifications shown in the main window; adding one shows it, removing it closes it.
/// </summary>
internal class NotificationStore
{
    public ObservableCollection<vmNotification> Notifications { get; } = new();
}
