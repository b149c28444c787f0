/*
 * Toggles maximize on a window: the application's main window when the parameter is null, or the
 * pop-out's own window otherwise.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdWindowMaximize : cmdBase
{
    public override void Execute(object? parameter)
    {
        var window = parameter switch
        {
            null => Application.Current.MainWindow,
            IPopoutWindow popoutWindow => popoutWindow.Window,
            _ => throw new ArgumentException($"{nameof(cmdWindowMaximize)} requires CommandParameter of type {nameof(IPopoutWindow)} or no parameter", nameof(parameter)),
        };

        // Only Normal becomes Maximized. Maximized and Minimized both go to Normal, so a minimized
        // window is restored rather than maximized.
        window.WindowState = window.WindowState switch
        {
            WindowState.Normal => WindowState.Maximized,
            _ => WindowState.Normal
        };
    }
}
