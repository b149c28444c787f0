/*
 * Closes the pop-out window given as command parameter with a false result. The work is
 * synchronous, so an already completed task is returned.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdWindowCancel : cmdBaseAsync
{
    public override Task ExecuteAsync(object? parameter)
    {
        if (parameter is not IPopoutWindow window)
        {
            throw new ArgumentException("cmdWindowCancel requires CommandParameter of type IPopoutWindow", nameof(parameter));
        }

        window.Close(false);

        return Task.CompletedTask;
    }
}
