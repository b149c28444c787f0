/*
 * Builds the application's generic host. It picks a content root, layers configuration sources,
 * and replaces the local config.json when its Options.Version differs from the copy in the current
 * version folder. It then sets up Serilog and registers the app's services, stores, commands, view
 * models and windows for dependency injection. KraCreateHost must run first, because
 * KraSetupSerilog and KraConfigureServices read keys it adds, such as LogsPathWithSuffix,
 * OptionsPath, DefaultOptionsPath and FavouritesPath. Most registrations are singletons, and the
 * Func registrations resolve their service only when the delegate is invoked.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Commands.Factories;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.ViewModels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Taltatia.RemoteAccess.App.Utils;

/// <summary>
/// KraCreateHost is a plain static method that creates the builder, while KraSetupSerilog and
/// KraConfigureServices are extension methods meant to be chained on that builder afterwards.
/// </summary>
internal static class KraHostExtensions
{
    /// <summary>
    /// DisableDefaults stops the builder from adding its usual configuration sources and logging
    /// providers, so every source is added here by hand. For the same key, a source added later
    /// overrides an earlier one, so the JSON files win over the in-memory defaults, and the
    /// in-memory defaults win over environment variables and the command line.
    /// </summary>
    public static HostApplicationBuilder KraCreateHost()
    {
        string[] commandArgs = Environment.GetCommandLineArgs();

        // With --dev, the content root is two folders above the working directory: running from
        // C:\src\App\bin\Debug resolves to C:\src\App. Without it, the content root is a per-user
        // folder under LocalApplicationData.
        string contentRootPath = commandArgs.Contains("--dev")
            ? Path.Combine(Directory.GetCurrentDirectory(), "..", "..")
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "TALTATIA Software",
                "Taltatia Remote Access");

        var builder = new HostApplicationBuilder(new HostApplicationBuilderSettings
        {
            DisableDefaults = true,
            ContentRootPath = contentRootPath
        });
        
        builder.Configuration.AddCommandLine(commandArgs);
        builder.Configuration.AddEnvironmentVariables();
        // The defaults must be in place before UpdateConfig and the AddJsonFile calls below,
        // because those read CurrentVersionsFolderPath and the file paths from them.
        builder.Configuration.AddInMemoryCollection(CreateDefaultProgramOptions(builder.Environment));

        // UpdateConfig runs before config.json is added at OptionsPath, so configuration loads the
        // file after any replacement. On a first run it is also what creates that file.
        UpdateConfig(builder);

        // This file is not optional, so configuration loading fails if the current version folder
        // has no appsettings.json.
        builder.Configuration.AddJsonFile(builder.Configuration.GetValue<string>("CurrentVersionsFolderPath") + "\\appsettings.json");

        if (builder.Environment.IsDevelopment())
        {
            // The development settings file is optional and is not watched for changes.
            builder.Configuration.AddJsonFile(builder.Configuration.GetValue<string>("CurrentVersionsFolderPath") + "\\appsettings.Development.json", true, false);
        }

        // The three user files are optional and reload on change. They are added in this order, so
        // secret.json overrides config.json, and favourites.json overrides both, for any shared
        // key.
        builder.Configuration.AddJsonFile(builder.Configuration.GetValue<string>("OptionsPath")!, true, true);
        builder.Configuration.AddJsonFile(builder.Configuration.GetValue<string>("SecretOptionsPath")!, true, true);
        builder.Configuration.AddJsonFile(builder.Configuration.GetValue<string>("FavouritesPath")!, true, true);

        return builder;
    }

    /// <summary>
    /// Compares the Options.Version value of the shipped config.json in the current version folder
    /// with the one in the content root. If the local file is missing, the shipped file is copied
    /// in and the method returns without setting OptionsUpdated. If either version cannot be read,
    /// the local file is kept. A missing shipped file makes File.Copy or File.ReadAllText throw
    /// FileNotFoundException.
    /// </summary>
    private static void UpdateConfig(HostApplicationBuilder builder)
    {
        // This path names the same file as DefaultOptionsPath, rooted at the content root.
        string latestConfigPath = Path.Combine(builder.Environment.ContentRootPath, builder.Configuration.GetValue<string>("CurrentVersionsFolderPath")!, "config.json");
        string currentConfigPath = Path.Combine(builder.Environment.ContentRootPath, "config.json");

        if (!File.Exists(currentConfigPath))
        {
            File.Copy(latestConfigPath, currentConfigPath);
            return;
        }

        var deserializedLatest = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(latestConfigPath));

        // SelectToken finds Version inside the Options object. The null-conditionals turn empty
        // JSON or a missing token into null, which the check below treats as "leave the local file
        // alone".
        int? versionLatestConfig = deserializedLatest?.SelectToken("Options.Version")?.Value<int>();

        if (versionLatestConfig is null)
        {
            return;
        }

        var deserializedCurrent = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(currentConfigPath));

        int? versionCurrentConfig = deserializedCurrent?.SelectToken("Options.Version")?.Value<int>();

        if (versionCurrentConfig is null)
        {
            return;
        }

        // Any difference triggers the overwrite, including a shipped version lower than the local
        // one. For example, shipped 3 and local 2 replace the whole local file, losing its edits,
        // and set the flag.
        if (versionLatestConfig != versionCurrentConfig)
        {
            File.Copy(latestConfigPath, currentConfigPath, true);
            // OptionsUpdated is a static flag on KraOptions, so other code can read it without
            // injection; it is set only on this overwrite path.
            KraOptions.OptionsUpdated = true;
        }
    }

    /// <summary>
    /// Every path except the loader is relative: later code combines some with the content root,
    /// and some are passed on as they stand. For a current version folder named V1, this yields
    /// CurrentVersionsFolderPath "Versions\V1" and DefaultOptionsPath "Versions\V1\config.json".
    /// </summary>
    private static Dictionary<string, string?> CreateDefaultProgramOptions(IHostEnvironment environment)
    {
        // The loader path is absolute, under Program Files, not under the per-user content root.
        string loaderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "TALTATIA Software",
            "Taltatia Remote Access",
            "Taltatia.RemoteAccess.Loader.exe");

        var versionsFolderPath = "Versions";

        var currentVersionFolderPath = versionsFolderPath + "\\" + VersionService.GetCurrentVersionFolderName(environment);

        return new Dictionary<string, string?>
        {
            ["OptionsPath"] = "config.json",
            ["SecretOptionsPath"] = "secret.json",
            ["FavouritesPath"] = "favourites.json",
            ["LogsPathWithSuffix"] = "Logs\\.txt",
            ["VersionsFolderPath"] = versionsFolderPath,
            ["CurrentVersionsFolderPath"] = currentVersionFolderPath,
            ["DefaultOptionsPath"] = currentVersionFolderPath + "\\config.json",
            ["UpdateFolderPath"] = versionsFolderPath + "\\0000",
            ["LoaderPath"] = loaderPath
        };
    }

    /// <summary>
    /// Serilog settings are read from the configuration built above. The two assemblies passed in
    /// limit the sink lookup to the File and Debug sinks instead of scanning dependencies. The
    /// Debug sink is always added, whatever the configuration says.
    /// </summary>
    public static HostApplicationBuilder KraSetupSerilog(this HostApplicationBuilder builder)
    {
        var configurationReaderOptions = new Serilog.Settings.Configuration.ConfigurationReaderOptions(
            typeof(Serilog.FileLoggerConfigurationExtensions).Assembly, // Sink: Serilog.Sinks.File
            typeof(Serilog.LoggerSinkConfigurationDebugExtensions).Assembly); // Sink: Serilog.Sinks.Debug

        var baseLogger = new Serilog.LoggerConfiguration()
            .ReadFrom.Configuration(builder.Configuration, configurationReaderOptions)
            .WriteTo.Debug();

        // With a daily rolling interval, Serilog inserts the date before the extension of
        // "Logs\.txt", so each day gets a file named only by its date, and only the latest 10 are
        // kept. shared: true lets several processes write the same file, and the process id in the
        // template tells their lines apart.
        var logger = baseLogger.WriteTo.File(
                path: Path.Combine(builder.Environment.ContentRootPath, builder.Configuration.GetValue<string>("LogsPathWithSuffix")!),
                outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3} " + Environment.ProcessId + "] {Message:lj}{NewLine}{Exception}",
                shared: true,
                rollingInterval: Serilog.RollingInterval.Day,
                retainedFileCountLimit: 10)
            .CreateLogger();

        // dispose: true flushes and closes the logger when the service provider is disposed. The
        // static Log, used where no logger is injected, writes to the same logger.
        Log.Logger = logger;
        builder.Services.AddSerilog(logger, dispose: true);

        return builder;
    }

    /// <summary>
    /// Registration order does not affect resolution. Singletons are created on first resolve, so
    /// the factory lambdas below run only when something first asks for their type.
    /// </summary>
    public static HostApplicationBuilder KraConfigureServices(this HostApplicationBuilder builder)
    {
        IServiceCollection services = builder.Services;
        IConfiguration configuration = builder.Configuration;

        // Suppress the host's status messages.
        services.Configure<ConsoleLifetimeOptions>(options => options.SuppressStatusMessages = true);

        // The hosted service is started and stopped with the host.
        services.AddHostedService<Services.LifetimeService>();

        services.AddSingleton<ModalStore>();

        #region Dialog Factories

        // DI Dialog Factories
        services.AddSingleton(s => CreateDialogFactoryMessage(s));
        // The dialog factories are built by the helpers below, which pass each dialog type's
        // static settings.
        services.AddSingleton(s => CreateDialogFactoryEdit(s));
        services.AddSingleton(s => CreateDialogFactoryDisplay(s));

        // Dialog Buttons
        services.AddSingleton<cmdModalConfirm>();
        services.AddSingleton<cmdModalCancel>();

        // Shared DI Window Factories
        services.AddSingleton(s => CreateWindowFactoryMessage(s));
        // The popout window factory passes cmdConnectionItemClose as its cancel command, where the
        // other three window factories pass cmdWindowCancel.
        services.AddSingleton(s => CreateWindowFactoryPopout(s));
        services.AddSingleton(s => CreateWindowFactoryEdit(s));
        services.AddSingleton(s => CreateWindowFactoryDisplay(s));

        // Window Buttons
        services.AddSingleton<cmdWindowConfirm>();
        services.AddSingleton<cmdWindowCancel>();

        services.AddSingleton<cmdWindowMinimize>();
        services.AddSingleton<cmdWindowMaximize>();

        #endregion

        #region DI Dialog Services

        services.AddSingleton<NotificationStore>();
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<cmdNotificationClose>();
        services.AddSingleton<cmdNotificationCancel>();
        services.AddSingleton<NotificationFactory>();
        
        services.AddSingleton<IMessageService, MessageService>();
        services.AddSingleton<MessageFactory>();

        services.AddSingleton<IEditService, EditService>();
        services.AddSingleton<IPopoutService, PopoutService>();
        services.AddSingleton<IDisplayService, DisplayService>();

        services.AddSingleton<DependencyService>();

        services.AddSingleton<ConnectionNavigationStore>();
        services.AddSingleton<IConnectionNavigationService, ConnectionNavigationService>();
        // The Func defers resolution until it is called, and each call returns the same singleton
        // instance.
        services.AddSingleton<Func<IConnectionNavigationService>>(s => () => s.GetRequiredService<IConnectionNavigationService>());

        services.AddSingleton<ConnectionItemFactory>();

        services.AddSingleton<cmdConnectionItemAdd>();
        services.AddSingleton<cmdConnectionItemClose>();
        services.AddSingleton<cmdConnectionItemRedraw>();
        services.AddSingleton<cmdConnectionItemPopout>();
        services.AddSingleton<cmdConnectionItemSelect>();
        services.AddSingleton<cmdConnectionItemPopin>();
        services.AddSingleton<cmdFocusExternal>();

        services.AddSingleton<ConnectionStore>();
        services.AddSingleton<IConnectionService, ConnectionService>();
        services.AddSingleton<Func<IConnectionService>>(s => () => s.GetRequiredService<IConnectionService>());

        services.AddSingleton<ConnectionFactory>();

        #endregion

        #region DI Application Services

        services.AddSingleton<ILoadingService, LoadingService>();
        services.AddSingleton<IThemeService, ThemeService>();

        services.AddSingleton<IRemoteLinkService, RemoteLinkService>();

        services.AddSingleton<IFilterService, FilterService>();

        services.AddSingleton<IVersionService, VersionService>();

        services.AddSingleton<INetworkService, NetworkService>();
        services.AddSingleton<Func<INetworkService>>(s => () => s.GetRequiredService<INetworkService>());

        services.AddSingleton<IWindowFocusService, WindowFocusService>();

        services.AddSingleton<IOverlayControlService, OverlayControlService>();

        services.AddSingleton<ApplicationInfoStore>();
        // IClientService and IDataService are served by the SV-prefixed implementations.
        services.AddSingleton<IClientService, SVClientService>();
        services.AddSingleton<IUpdateService, UpdateService>();
        services.AddSingleton<IDataService, SVDataService>();

        services.AddSingleton<FirmStore>();
        services.AddSingleton<IFirmService, FirmService>();

        #endregion

        #region DI ViewModels

        services.AddSingleton<vmMain>();

        services.AddSingleton<cmdAppLogin>();
        services.AddSingleton<cmdAppCloseHome>();
        services.AddSingleton<cmdAppCloseLogin>();
        services.AddSingleton<AppCloseCommandFactory>();

        // Lazy DI
        services.AddSingleton<Func<vmSettings>>(s => () => new vmSettings(
            s.GetRequiredService<IWritableOptions<KraOptions>>(),
            s.GetRequiredService<IThemeService>()));

        // vmSettings itself is not registered. The Func<vmSettings> above builds a new instance on
        // each call, sharing the singleton options and theme service.
        services.AddSingleton<cmdSettingsOpen>();

        // vmFilter is transient, so each resolve gets a new instance.
        services.AddTransient<vmFilter>();

        services.AddSingleton<cmdFilterGetFirm>();
        services.AddSingleton<cmdFilterToggle>();

        services.AddSingleton<FirmFactory>();

        services.AddSingleton<cmdFirmRefreshHistory>();
        services.AddSingleton<cmdFirmShowHistory>();

        services.AddSingleton<FirmConnectionFactory>();

        services.AddSingleton<cmdFirmConnectionCreate>();
        services.AddSingleton<cmdFirmConnectionEdit>();
        services.AddSingleton<cmdFirmConnectionDelete>();
        services.AddSingleton<cmdFirmConnectionConnect>();

        services.AddSingleton<cmdExternalNoteShow>();

        // Other ViewModels
        services.AddSingleton<NavigationStore>();

        services.AddSingleton<vmLogin>();
        services.AddSingleton<vmHome>();

        // These delegates return the singleton view models, so repeated calls yield the same
        // instance.
        services.AddSingleton<Func<vmLogin>>(s => () => s.GetRequiredService<vmLogin>());
        services.AddSingleton<Func<vmHome>>(s => () => s.GetRequiredService<vmHome>());

        // Services for Navigation
        services.AddSingleton<NavigationService<vmLogin>>(s => new NavigationService<vmLogin>(s.GetRequiredService<NavigationStore>(), () => s.GetRequiredService<vmLogin>()));
        // Each navigation service gets the shared NavigationStore and a delegate, so its view
        // model is resolved only when the delegate is called, not when the service is created.
        services.AddSingleton<NavigationService<vmHome>>(s => new NavigationService<vmHome>(s.GetRequiredService<NavigationStore>(), () => s.GetRequiredService<vmHome>()));

        #endregion

        // The window is built by CreateMainWindow, so its title and DataContext are set at
        // creation.
        services.AddSingleton<MainWindow>(s => CreateMainWindow(s));

        string? optionsPath = builder.Configuration.GetValue<string>("OptionsPath");

        string? defaultOptionsPath = builder.Configuration.GetValue<string>("DefaultOptionsPath");

        string? favouritesPath = builder.Configuration.GetValue<string>("FavouritesPath");

        // KraOptions is given DefaultOptionsPath, the shipped config.json of the current version
        // folder, as its second path, while Favourites gets null there. The paths are read from
        // configuration once, at this point.
        services.ConfigureWritable<KraOptions>(optionsPath, defaultOptionsPath, configuration.GetSection(KraOptions.SectionName));
        services.ConfigureWritable<Favourites>(favouritesPath, null, configuration.GetSection(Favourites.SectionName));

        // Secret options are bound with plain Configure, not ConfigureWritable, and take their
        // values from the layered configuration, which includes secret.json.
        services.Configure<KraSecretOptions>(configuration.GetSection(KraSecretOptions.SectionName));

        return builder;
    }

    /// <summary>
    /// The four window factory helpers differ only in the dialog type whose static settings they
    /// pass and in the cancel command. Each one also receives the service provider itself.
    /// </summary>
    private static WindowFactory<Message> CreateWindowFactoryMessage(IServiceProvider s)
    {
        return new WindowFactory<Message>(
                    s,
                    s.GetRequiredService<cmdWindowCancel>(),
                    Message.DialogType,
                    Message.DialogControls,
                    Message.WindowControls,
                    Message.DialogControlsPosition,
                    Message.ResizeMode);
    }

    private static WindowFactory<Popout> CreateWindowFactoryPopout(IServiceProvider s)
    {
        return new WindowFactory<Popout>(
                    s,
                    s.GetRequiredService<cmdConnectionItemClose>(),
                    Popout.DialogType,
                    Popout.DialogControls,
                    Popout.WindowControls,
                    Popout.DialogControlsPosition,
                    Popout.ResizeMode);
    }

    private static WindowFactory<Edit> CreateWindowFactoryEdit(IServiceProvider s)
    {
        return new WindowFactory<Edit>(
                    s,
                    s.GetRequiredService<cmdWindowCancel>(),
                    Edit.DialogType,
                    Edit.DialogControls,
                    Edit.WindowControls,
                    Edit.DialogControlsPosition,
                    Edit.ResizeMode);
    }

    private static WindowFactory<Display> CreateWindowFactoryDisplay(IServiceProvider s)
    {
        return new WindowFactory<Display>(
                    s,
                    s.GetRequiredService<cmdWindowCancel>(),
                    Display.DialogType,
                    Display.DialogControls,
                    Display.WindowControls,
                    Display.DialogControlsPosition,
                    Display.ResizeMode);
    }

    /// <summary>
    /// The dialog factory helpers pass fewer settings than the window ones: no cancel command,
    /// window controls or resize mode.
    /// </summary>
    private static DialogFactory<Message> CreateDialogFactoryMessage(IServiceProvider s)
    {
        return new DialogFactory<Message>(
                    s,
                    Message.DialogType,
                    Message.DialogControls,
                    Message.DialogControlsPosition);
    }

    private static DialogFactory<Edit> CreateDialogFactoryEdit(IServiceProvider s)
    {
        return new DialogFactory<Edit>(
                    s,
                    Edit.DialogType,
                    Edit.DialogControls,
                    Edit.DialogControlsPosition);
    }

    private static DialogFactory<Display> CreateDialogFactoryDisplay(IServiceProvider s)
    {
        return new DialogFactory<Display>(
                    s,
                    Display.DialogType,
                    Display.DialogControls,
                    Display.DialogControlsPosition);
    }

    /// <summary>
    /// Resolving MainWindow also resolves vmMain and every service its constructor needs.
    /// IHostApplicationLifetime comes from the host itself rather than from the registrations
    /// above.
    /// </summary>
    private static MainWindow CreateMainWindow(IServiceProvider s)
    {
        return new MainWindow(
                    s.GetRequiredService<IOverlayControlService>(),
                    s.GetRequiredService<IWritableOptions<KraOptions>>(),
                    s.GetRequiredService<AppCloseCommandFactory>(),
                    s.GetRequiredService<IHostApplicationLifetime>())
        {
            Title = "Taltatia Remote Access",
            DataContext = s.GetRequiredService<vmMain>()
        };
    }
}
