using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Finds the firm of the assistance number typed in the filter and selects it there.
/// </summary>
internal class cmdFilterGetFirm : cmdBaseAsync
{
    private readonly IFilterService filterService;

    public cmdFilterGetFirm(IFilterService filterService)
    {
        this.filterService = filterService;
    }

    public override Task ExecuteAsync(object? parameter)
    {
        if (parameter is not vmFilter filter)
        {
            throw new ArgumentException($"{nameof(cmdFilterGetFirm)} requires CommandParameter of type {nameof(vmFilter)}", nameof(parameter));
        }

        // CanExecute is asked only when the command says so, not as the number is typed: an empty
        // or invalid number is skipped here.
        if (string.IsNullOrEmpty(filter.AssistanceNumber.Value) || filter.AssistanceNumber.HasErrors)
        {
            return Task.CompletedTask;
        }

        return filterService.SetFirmByTeldemexId(filter, filter.AssistanceNumber.Value);
    }
}
