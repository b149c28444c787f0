/*
 * Opens a settings view model in the edit service under the localized settings title. When the
 * edit finishes, it saves or cancels the settings depending on the result.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Commands;

internal class cmdSettingsOpen : cmdBaseAsync
{
    private readonly Func<vmSettings> settingsFactory;
    private readonly IEditService editService;

    public cmdSettingsOpen(Func<vmSettings> settingsFactory, IEditService editService)
    {
        this.settingsFactory = settingsFactory;
        this.editService = editService;
    }
    public override async Task ExecuteAsync(object? parameter)
    {
        // The factory is invoked on every execution, not cached, unlike the lazily kept services
        // in sibling commands.
        var settings = settingsFactory.Invoke();

        // True from OpenAsync calls Save and false calls Cancel, so exactly one of the two runs
        // per execution.
        if (await editService.OpenAsync(settings, Localization.settings))
        {
            settings.Save();
        }
        else
        {
            settings.Cancel();
        }
    }
}
