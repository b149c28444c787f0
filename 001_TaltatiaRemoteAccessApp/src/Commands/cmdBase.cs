using System.Windows.Input;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Base of the commands; each is a DI singleton shared by every view model that binds it.
/// </summary>
internal abstract class cmdBase : ICommand, IDisposable
{
    public event EventHandler? CanExecuteChanged;

    public virtual bool CanExecute(object? parameter)
    {
        return true;
    }

    public abstract void Execute(object? parameter);

    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The instances are shared, so disposing one holder's reference releases nothing.
    /// </summary>
    public virtual void Dispose()
    {
    }
}
