/*
 * Presents an external executable as an IConnection view model. The constructor gets an executable
 * path and arguments from the firm connection, creates the ExeExternal helper with them and
 * subscribes to its status reports. Each report is copied into ConnectionStatus, which raises
 * PropertyChanged and ConnectionStatusChanged. Connect, Focus and Disconnect pass straight to the
 * helper, and Dispose unsubscribes before base disposal.
 */
using System.Threading.Tasks;
using System.Windows;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Utils.Connections;
using ExeExternal = Taltatia.RemoteAccess.App.Utils.Connections.ExeExternal;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmExeExternalConnection : vmBase, IConnection
{
    private readonly ExeExternal exeExternal;
    public required vmConnectionItem ConnectionItem { get; init; }
    public vmFirmConnection FirmConnection { get; init; }
    public required string AssistanceNumber { get; init; }
    public object DisplayContent => this;
    private ConnectionStatus connectionStatus;

    public event System.Action<IConnection>? ConnectionStatusChanged;

    public ConnectionStatus ConnectionStatus
    {
        get => connectionStatus;
        set
        {
            // An unchanged value returns early, so a repeated status raises neither notification.
            if (connectionStatus == value)
            {
                return;
            }

            connectionStatus = value;
            OnPropertyChanged(nameof(ConnectionStatus));

            // Listeners get this view model rather than the new status, and must read the value
            // from ConnectionStatus.
            ConnectionStatusChanged?.Invoke(this);
        }
    }

    public cmdFocusExternal FocusCommand { get; init; }

    public vmExeExternalConnection(vmFirmConnection firmConnection, cmdFocusExternal focusCommand)
    {
        FirmConnection = firmConnection;
        FocusCommand = focusCommand;
        (string exePath, string args) = firmConnection.GetExePathAndArgs();

        exeExternal = new(exePath, args);
        exeExternal.ConnectionStatusChanged += OnExeExternalConnectionStatusChanged;
    }

    private void OnExeExternalConnectionStatusChanged(ConnectionStatus connectionStatus)
    {
        ConnectionStatus = connectionStatus;
    }

    public Task Connect()
    {
        // The helper's Connect runs synchronously and an already completed task is returned, so
        // awaiting callers resume as soon as this call returns.
        exeExternal.Connect();
        return Task.CompletedTask;
    }

    public void Focus()
    {
        exeExternal.Focus();
    }

    public void Disconnect()
    {
        // Dispatcher.Invoke runs Disconnect synchronously on the application's dispatcher thread,
        // and the caller blocks until it ends.
        Application.Current.Dispatcher.Invoke(exeExternal.Disconnect);
    }

#pragma warning disable CA1822 // Mark members as static
    public void Redraw(bool force) { }
#pragma warning restore CA1822 // Mark members as static

    public override void Dispose()
    {
        exeExternal.ConnectionStatusChanged -= OnExeExternalConnectionStatusChanged;
        base.Dispose();
    }
}
