using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Redraws the connection of a tab or of a pop-out window on the user's request.
/// </summary>
internal class cmdConnectionItemRedraw : cmdBase
{
    public override void Execute(object? parameter)
    {
        var connectionItem = parameter switch
        {
            vmConnectionItem item => item,
            vmWindow<vmConnectionItem> window => window.DisplayContent,
            _ => throw new ArgumentException($"{nameof(cmdConnectionItemRedraw)} requires CommandParameter of type {nameof(vmConnectionItem)} or {nameof(vmWindow<vmConnectionItem>)}", nameof(parameter))
        };

        connectionItem.Connection?.Redraw(true);
    }
}
