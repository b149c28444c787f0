/*
 * Closes the pop-out window given as command parameter with true. A null or other parameter throws
 * ArgumentException.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdWindowConfirm : cmdBase
{
    public override void Execute(object? parameter)
    {
        if (parameter is not IPopoutWindow window)
        {
            throw new ArgumentException("cmdWindowConfirm requires CommandParameter of type IPopoutWindow", nameof(parameter));
        }

        window.Close(true);
    }
}
