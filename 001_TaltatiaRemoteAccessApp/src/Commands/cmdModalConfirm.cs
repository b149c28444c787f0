/*
 * Confirms a modal by closing the dialog passed as command parameter with true. A null or other
 * parameter throws ArgumentException.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdModalConfirm : cmdBase
{
    public override void Execute(object? parameter)
    {
        if (parameter is not IDialog dialog)
        {
            throw new ArgumentException("cmdModalConfirm requires CommandParameter of type IDialog", nameof(parameter));
        }

        dialog.Close(true);
    }
}
