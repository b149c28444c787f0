using Microsoft.Extensions.Configuration;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.ViewModels;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The firm screens' rules: the connection editor's validation, the filter, favourites and
/// settings, through the App's view models and services against the stand-in server.
/// </summary>
public class FirmScreenTests
{
    [Fact]
    public async Task EditorValidationRejectsAnEmptyNameAndAnInvalidDateRange()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Beta Sample Trading");
        var edit = app.Get<FirmConnectionFactory>().CreateEmptyEdit(firm);

        edit.Name.Value = "Instructions";
        edit.ConnectionType.Value = ConnectionType.TXT;
        edit.Text.Value = "Call first";
        Assert.True(edit.Validate());

        edit.Name.Value = "";
        Assert.False(edit.Validate());
        Assert.Equal(Localization.name_required, edit.Error);

        edit.Name.Value = "Instructions";
        edit.ValidUntil.Value = edit.ValidFrom.Value.AddDays(-1);
        Assert.False(edit.Validate());
        Assert.Equal(Localization.validUntil_invalid, edit.Error);

        // A field that IsRequired makes mandatory reports an empty value.
        var contact = new vmValidatable<string> { IsRequired = () => true, RequiredValidation = v => string.IsNullOrEmpty(v) ? Localization.contact_required : "" };
        contact.Value = "";
        Assert.Equal(Localization.contact_required, contact.Errors.Single());
    }

    [Fact]
    public async Task FilterFindsTheFirmOfTheAssistanceNumber()
    {
        using var app = new AppServices();
        await app.LoadFirm("Alfa Test Works");
        var filter = app.Get<vmFilter>();
        var command = app.Get<cmdFilterGetFirm>();

        filter.AssistanceNumber.Value = "12a";
        Assert.Equal(Localization.assistanceNumber_hasToBeNumber, filter.AssistanceNumber.Errors.Single());
        await command.ExecuteAsync(filter);
        Assert.Null(filter.SelectedFirm);

        filter.AssistanceNumber.Value = "7002";
        await command.ExecuteAsync(filter);
        Assert.Equal("Beta Sample Trading", filter.SelectedFirm!.Name);

        // An unknown number and a firm the user has no privileges for are reported, the
        // selection stays.
        filter.AssistanceNumber.Value = "9999";
        await command.ExecuteAsync(filter);
        filter.AssistanceNumber.Value = "7003";
        await command.ExecuteAsync(filter);
        Assert.Equal(new[] { Localization.error_getById, string.Format(Localization.error_firm_privileges, "1003") },
                     app.Dialogs.Messages.Select(m => m.Message));
        Assert.Equal("Beta Sample Trading", filter.SelectedFirm.Name);
    }

    [Fact]
    public async Task FavouriteIsStoredAndSurvivesTheNextList()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Alfa Test Works");
        var firmService = app.Get<IFirmService>();
        await firmService.LoadConnections(firm);

        WithoutWpfNotification(() => firm.Connections.Connections.First().IsFavourite = true);
        await firmService.LoadConnections(firm);
        Assert.True(firm.Connections.Connections.First().IsFavourite);
        Assert.True(app.Get<IWritableOptions<Favourites>>().Value.IsFavourite(firm.Id, firm.Connections.Connections.First().Id));

        WithoutWpfNotification(() => firm.Connections.Connections.First().IsFavourite = false);
        await firmService.LoadConnections(firm);
        Assert.False(firm.Connections.Connections.First().IsFavourite);
    }

    [Fact]
    public void SettingsAreSavedIntoConfigJsonAndReadBack()
    {
        using var app = new AppServices();

        // What vmSettings.Save writes (vmSettings itself needs WPF for the culture and theme).
        WithoutWpfNotification(() => app.Get<IWritableOptions<KraOptions>>().Update(o =>
        {
            o.AutoLogin = true;
            o.RdpMode = RdpMode.Resize;
            o.InternalApps = new() { "ssms.exe", "mmc.exe" };
        }));

        // Read back as the next start reads config.json.
        var saved = new ConfigurationBuilder().AddJsonFile(Path.Combine(app.ContentRoot, "config.json")).Build()
            .GetSection(KraOptions.SectionName).Get<KraOptions>()!;
        Assert.True(saved.AutoLogin);
        Assert.Equal(RdpMode.Resize, saved.RdpMode);
        Assert.Equal(new[] { "ssms.exe", "mmc.exe" }, saved.InternalApps);
        Assert.Equal("127.0.0.1", saved.SuperVisionServers.Single().Host);
    }

    /// <summary>
    /// WritableOptions tells its listeners on WPF's dispatcher, and KraOptions' validation reads
    /// the screen size: neither runs here, and the reload stops at the first listener (after the
    /// first settings file, see AppServices). The file is written before that step.
    /// </summary>
    private static void WithoutWpfNotification(Action update)
    {
        try
        {
            update();
        }
        catch (AggregateException e) when (e.Flatten().InnerExceptions.All(i => i is FileNotFoundException))
        {
        }
    }
}
