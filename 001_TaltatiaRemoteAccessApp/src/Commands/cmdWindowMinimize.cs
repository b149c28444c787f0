/*
 * Minimizes the application's main window when the parameter is null, or the window of a given
 * pop-out. Any other parameter type throws ArgumentException.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdWindowMinimize : cmdBase
{
    public override void Execute(object? parameter)
    {
        var window = parameter switch
        {
            null => Application.Current.MainWindow,
            IPopoutWindow popoutWindow => popoutWindow.Window,
            _ => throw new ArgumentException($"{nameof(cmdWindowMinimize)} requires CommandParameter of type {nameof(IPopoutWindow)} or no parameter", nameof(parameter)),
        };

        // The state is set unconditionally, so an already minimized window stays minimized.
        window.WindowState = WindowState.Minimized;
    }
}
