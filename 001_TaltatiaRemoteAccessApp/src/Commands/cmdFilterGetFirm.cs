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

    public override bool CanExecute(object? parameter)
    {
        return parameter is vmFilter filter
            && !filter.IsLocked
            && !string.IsNullOrEmpty(filter.AssistanceNumber.Value)
            && !filter.AssistanceNumber.HasErrors
            && base.CanExecute(parameter);
    }

    public override Task ExecuteAsync(object? parameter)
    {
        if (parameter is not vmFilter filter)
        {
            throw new ArgumentException($"{nameof(cmdFilterGetFirm)} requires CommandParameter of type {nameof(vmFilter)}", nameof(parameter));
        }

        return filterService.SetFirmByTeldemexId(filter, filter.AssistanceNumber.Value);
    }
}
