using System.ComponentModel;

namespace Taltatia.RemoteAccess.App.Stores.Base;

/// <summary>
/// Base of the stores: state shared between view models, with change notification for bindings.
/// </summary>
internal abstract class StoreBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
