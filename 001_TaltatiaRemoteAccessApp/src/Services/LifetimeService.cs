/*
 * Drives application startup and shutdown as a hosted service. StartAsync runs a fixed sequence:
 * an optional wait on update restart, handing a launch link to an instance already running, a
 * single-instance check, resource and culture loading, a dependency check, starting the link
 * listener and finally showing the main window on the login view. A step that ends startup early
 * sets handled and stops the host. StopAsync saves the window size and maximized state only while
 * handled is still false.
 */
using System.Reflection;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.Utils.Options;

namespace Taltatia.RemoteAccess.App.Services;

internal class LifetimeService: IHostedService
{
    private readonly IServiceProvider serviceProvider;
    private readonly IHostApplicationLifetime hostApplicationLifetime;

    /// <summary>
    /// Set on every path that stops the application instead of showing the main window; StopAsync
    /// reads it to decide whether window settings are saved.
    /// </summary>
    public bool handled;

    public LifetimeService(IServiceProvider serviceProvider, IHostApplicationLifetime hostApplicationLifetime)
    {
        this.serviceProvider = serviceProvider;
        this.hostApplicationLifetime = hostApplicationLifetime;
    }
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            var args = Environment.GetCommandLineArgs();
            bool updateMode = false;
            foreach (var arg in args)
                if (arg.HasDirective("UPDATERESTART"))
                    updateMode = true;

            // With the update-restart directive and another process of the same name found,
            // startup waits 2000 ms; the single-instance check further down still stops it if that
            // process remains.
            if (updateMode)
            {
                if (IsAnotherInstanceAlreadyRunning())
                {
                    await Task.Delay(2000, cancellationToken);
                }
            }

            var remoteLinkService = serviceProvider.GetRequiredService<IRemoteLinkService>();

            // If a running instance accepts the launch link, this process has nothing left to do
            // and exits without showing a window.
            if (remoteLinkService.CheckIfAlreadyHandled(args))
            {
                handled = true;
                hostApplicationLifetime.StopApplication();
                return;
            }

            if (IsAnotherInstanceAlreadyRunning())
            {
                handled = true;
                hostApplicationLifetime.StopApplication();
                return;
            }
            
            // Only the exact argument --useStaticResources skips replacing the merged resource
            // dictionaries.
            if(!args.Contains("--useStaticResources"))
                serviceProvider.GetRequiredService<ILoadingService>().LoadResources();
            
            var options = serviceProvider.GetRequiredService<IWritableOptions<KraOptions>>();
            // First throws when the configured culture is not among the supported ones, which
            // lands in the catch block below.
            Resources.CultureLocalization.ChangeCulture(
                Resources.CultureLocalization.SupportedCultures
                    .First(c => c.TwoLetterISOLanguageName == options.Value.Culture));
            
            var dependencyService = serviceProvider.GetRequiredService<DependencyService>();
            if (!await dependencyService.CheckDependencies())
            {
                handled = true;
                hostApplicationLifetime.StopApplication();
                return;
            }
            
            // The link listener starts only after every exit check above has passed.
            remoteLinkService.Start(args);

            Application.Current.MainWindow = serviceProvider.GetRequiredService<MainWindow>();

            serviceProvider.GetRequiredService<Stores.NavigationStore>().CurrentViewModel =
                serviceProvider.GetRequiredService<ViewModels.vmLogin>();
            Application.Current.MainWindow.Show();
        }
        catch (Exception exc)
        {
            var messageService = serviceProvider.GetRequiredService<Dialogs.IMessageService>();
            serviceProvider.GetRequiredService<ILogger>().Error(exc, "Failed to start application");
            await messageService.OpenWindowAsync(Resources.Localization.error_internal, MessageType.ERROR, exc);
            // The main window was never shown, so there are no window settings to save.
            handled = true;
            Application.Current.MainWindow?.Close();
            hostApplicationLifetime.StopApplication();
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        var remoteLinkService = serviceProvider.GetRequiredService<IRemoteLinkService>();

        // Settings are saved only when the main window was actually shown. Every early exit in
        // StartAsync sets handled.
        if (!handled)
        {
            var options = serviceProvider.GetRequiredService<IWritableOptions<KraOptions>>();
            Application.Current.Dispatcher.Invoke(() =>
            {
                // here we need to save setting in main thread
                try
                {
                    options.Update(o =>
                    {
                        var mainWindow = Application.Current.MainWindow;
                        o.StartupFullscreen = mainWindow.WindowState == WindowState.Maximized;
                        o.StartupSize = new SerializableSize(mainWindow.ActualWidth, mainWindow.ActualHeight);
                    });
                }
                catch (Exception e)
                {
                    serviceProvider.GetRequiredService<ILogger>().Error(e, "Failed to save settings.");
                    MessageBox.Show(Resources.Localization.error_settings_save, Resources.Localization.dialog_error, MessageBoxButton.OK);
                }

                // The window is closed even when saving failed, after the error box has been
                // dismissed.
                Application.Current.MainWindow.Close();
            });
        }

        return Task.CompletedTask;
    }

    private static bool IsAnotherInstanceAlreadyRunning()
    {
        // Counts processes named after the entry assembly's file; the current process is one of
        // them, so more than one means another copy is running.
        var processName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
        var runningProcesses = System.Diagnostics.Process.GetProcessesByName(processName);
        return runningProcesses.Length > 1;
    }
}
