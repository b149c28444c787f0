using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Opens or closes the filter panel.
/// </summary>
internal class cmdFilterToggle : cmdBase
{
    public override void Execute(object? parameter)
    {
        if (parameter is not vmFilter filter)
        {
            throw new ArgumentException($"{nameof(cmdFilterToggle)} requires CommandParameter of type {nameof(vmFilter)}", nameof(parameter));
        }

        filter.IsOpen = !filter.IsOpen;
    }
}
