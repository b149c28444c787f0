/*
 * Connection view model that runs an executable through ExeInternal and exposes its display
 * content. The constructor derives the executable path and arguments from the firm connection.
 * ExeInternal's status, focus and load events are re-raised with this connection as the argument.
 * Connect and Redraw work synchronously, while Disconnect is sent through the application
 * dispatcher.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Connections;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmExeInternalConnection : vmBase, IConnection, ICanRequestFocus, ICanBeReloaded
{
    private ConnectionStatus connectionStatus;
    private readonly ExeInternal exeInternal;

    public required vmConnectionItem ConnectionItem { get; init; }

    public vmFirmConnection FirmConnection { get; init; }
    public required string AssistanceNumber { get; init; }
    public object DisplayContent => exeInternal.DisplayContent;

    public event Action<IConnection>? FocusRequested;
    public event Action<IConnection>? Loaded;
    public event Action<IConnection>? ConnectionStatusChanged;

    public ConnectionStatus ConnectionStatus
    {
        get => connectionStatus;
        set
        {
            // Equal values are ignored, so repeated reports of the same status from ExeInternal
            // raise no duplicate ConnectionStatusChanged.
            if (connectionStatus == value)
            {
                return;
            }

            connectionStatus = value;
            OnPropertyChanged(nameof(ConnectionStatus));
            ConnectionStatusChanged?.Invoke(this);
        }
    }

    public vmExeInternalConnection(vmFirmConnection firmConnection, IWindowFocusService windowFocusService)
    {
        FirmConnection = firmConnection;
        (string exePath, string exeArgs) = ConnectionUtils.GetExePathAndArgs(firmConnection);
        exeInternal = new ExeInternal(exePath, exeArgs, firmConnection.ConnectionType, windowFocusService);
        exeInternal.ConnectionStatusChanged += OnExeInternalConnectionStatusChanged;
        exeInternal.FocusRequested += OnExeInternalFocusRequested;
        exeInternal.Loaded += OnExeInternalLoaded;
    }

    private void OnExeInternalLoaded()
    {
        Loaded?.Invoke(this);
    }

    private void OnExeInternalFocusRequested()
    {
        FocusRequested?.Invoke(this);
    }

    private void OnExeInternalConnectionStatusChanged(ConnectionStatus connectionStatus)
    {
        ConnectionStatus = connectionStatus;
    }

    public Task Connect()
    {
        // ExeInternal.Connect is called synchronously, and an already completed task is returned
        // to satisfy the asynchronous IConnection signature.
        exeInternal.Connect();
        return Task.CompletedTask;
    }

    public void Disconnect()
    {
        // Dispatcher.Invoke runs the disconnect on the dispatcher's thread and blocks the caller
        // until it finishes.
        App.Current.Dispatcher.Invoke(exeInternal.Disconnect);
    }

    public void Redraw(bool force)
    {
        // The force flag is not consulted. Restore runs on every call, and DisplayContent is
        // renotified so that bindings read it again.
        exeInternal.Restore();
        OnPropertyChanged(nameof(DisplayContent));
    }

    public override void Dispose()
    {
        exeInternal.ConnectionStatusChanged -= OnExeInternalConnectionStatusChanged;
        base.Dispose();
    }
}
