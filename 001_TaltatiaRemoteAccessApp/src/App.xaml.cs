/*
 * Builds a generic host in the constructor through the Kra extension chain and runs it from
 * OnStartup, ending the WPF application only when that run completes. Unhandled exceptions from
 * three sources are each logged through Serilog and shown in an error dialog: the UI dispatcher,
 * the app domain and unobserved tasks. Only dispatcher exceptions are marked handled, and
 * unobserved-task exceptions whose inner exception is a SocketException are logged without a
 * dialog.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Utils;
using Localization = Taltatia.RemoteAccess.App.Resources.Localization;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Taltatia.RemoteAccess.App {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App {
        private readonly IHost host;

        public App() {
            // App.xaml is loaded only when --useStaticResources is on the command line; otherwise
            // InitializeComponent is skipped.
            if (Environment.GetCommandLineArgs().Contains("--useStaticResources"))
                InitializeComponent();

            host = KraHostExtensions
                .KraCreateHost()
                .KraSetupSerilog()
                .KraConfigureServices()
                .Build();

            Current.DispatcherUnhandledException += OnAppDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += OnTaskSchedulerUnobservedTaskException;
            Current.Deactivated += OnDeactivated;
            // With this mode, closing windows never ends the process; only the Current.Shutdown
            // call after the host run does.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        private void OnDeactivated(object sender, EventArgs e) {
            // Drops keyboard focus whenever the application loses activation.
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// async void returns to the dispatcher at the await, so the UI stays live while the host
        /// runs; Shutdown follows once RunAsync completes.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e) {
            await host.RunAsync();
            Current.Shutdown();
        }

        private void OnTaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e) {
            var aggregateException = e.Exception;
            string errorMessage = String.Format(Localization.dialog_unhandled, aggregateException.ToString());
            Log.Error(aggregateException, errorMessage);
            // Socket failures still reach the log but raise no dialog.
            if (aggregateException.InnerException is not SocketException) {
                MessageBox.Show(errorMessage, Localization.dialog_error,MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            var exception = (Exception)e.ExceptionObject;
            string errorMessage = string.Format(Localization.dialog_unhandled, exception.ToString());
            Log.Error(exception, errorMessage);
            MessageBox.Show(errorMessage, Localization.dialog_error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void OnAppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            string errorMessage = string.Format(Localization.dialog_unhandled, e.Exception.ToString());
            Log.Error(e.Exception, errorMessage);
            MessageBox.Show(errorMessage, Localization.dialog_error, MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking it handled keeps the dispatcher running instead of letting the exception end
            // the application.
            e.Handled = true;
        }
    }
}
