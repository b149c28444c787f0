namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// A command whose work is asynchronous; it can't be executed again while it runs.
/// </summary>
internal abstract class cmdBaseAsync : cmdBase
{
    private bool isExecuting;

    public bool IsExecuting
    {
        get => isExecuting;
        private set
        {
            isExecuting = value;
            IsExecutingChanged?.Invoke();
            RaiseCanExecuteChanged();
        }
    }

    public event Action? IsExecutingChanged;

    public override bool CanExecute(object? parameter)
    {
        return !IsExecuting && base.CanExecute(parameter);
    }

    public override async void Execute(object? parameter)
    {
        IsExecuting = true;
        try
        {
            await ExecuteAsync(parameter);
        }
        catch (TaskCanceledException)
        {
            // A wait the user cancelled, such as NetworkService's wait for the internet, ends the
            // command quietly.
        }
        finally
        {
            IsExecuting = false;
        }
    }

    public abstract Task ExecuteAsync(object? parameter);
}
