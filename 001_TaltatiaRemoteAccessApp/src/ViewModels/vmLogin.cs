/*
 * Backs the login screen by binding the username, the password and the Windows-integrated flag to
 * ApplicationInfoStore through getter and setter delegates, validating them, and disabling them
 * while the login command runs. On load it reads command-line directives. "I" starts an integrated
 * login at once, and "U" prefills the username and waits for a password. With neither directive,
 * it logs in automatically if the AutoLogin option is set, or else loads update info. The
 * constructor subscribes to LoginCommand.IsExecutingChanged and Dispose removes that handler.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Stores;
using System;
using System.Security;
using System.Security.Principal;
using System.Threading.Tasks;
using Taltatia.RemoteAccess.App.Utils;
using StringExtensions = Taltatia.RemoteAccess.App.Utils.StringExtensions;
using Environment = System.Environment;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Utils.Options;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmLogin : vmBase
    {
        private readonly IUpdateService updateService;
        private readonly IMessageService messageService;
        private readonly IWritableOptions<KraOptions> options;

        public vmValidatable<string> Username { get; init; }
        public vmValidatable<SecureString> Password { get; init; }
        public vmEditable<bool> WindowsIntegrated { get; init; }

        /// <summary>
        /// Reads the current Windows identity on every get; nothing is cached.
        /// </summary>
        public string UsernameIntegrated
        {
            get
            {
                return WindowsIdentity.GetCurrent().Name;
            }
        }

        public string ApplicationVersion { get; init; }

        private string statusInfo = "";

        public string StatusInfo
        {
            get
            {
                return statusInfo;
            }
            set
            {
                statusInfo = value;
                OnPropertyChanged(nameof(StatusInfo));
            }
        }

        public cmdAppCloseLogin CloseCommand { get; init; }
        public cmdAppLogin LoginCommand { get; init; }

        public vmLogin(ApplicationInfoStore applicationInfoStore, IUpdateService updateService, IMessageService messageService, cmdAppCloseLogin closeCommand, cmdAppLogin loginCommand, IWritableOptions<KraOptions> options)
        {
            this.ApplicationVersion = applicationInfoStore.ApplicationVersion;
            this.updateService = updateService;
            this.messageService = messageService;
            CloseCommand = closeCommand;
            LoginCommand = loginCommand;
            this.options = options;

            // The command holds this handler until Dispose removes it, which keeps this view model
            // reachable from the command until then.
            LoginCommand.IsExecutingChanged += OnLoginIsExecutingChanged;

            // IsEnabled is evaluated on demand, so the checkbox only greys out once
            // OnLoginIsExecutingChanged raises its change notification.
            WindowsIntegrated = new vmEditable<bool>
            {
                Getter = () => applicationInfoStore.Integrated,
                Setter = value => applicationInfoStore.Integrated = value,
                IsEnabled = () => !LoginCommand.IsExecuting
            };

            // The username must start with "KSW", ignoring case; the default value takes the first
            // three characters of the machine name, or all of a shorter one.
            Username = new vmBindable<string, bool>(
                WindowsIntegrated,
                value => !value.StartsWith("KSW", StringComparison.OrdinalIgnoreCase)
                       ? Localization.username_invalid : string.Empty)
            {
                Getter = () => applicationInfoStore.Username,
                Setter = value => applicationInfoStore.Username = value,
                Value = "KSW" + Environment.MachineName.Substring(0, Math.Min(3, Environment.MachineName.Length)),
                EraseOnDisable = false,
                RequiredValidation = value => string.IsNullOrEmpty(value)
                                   ? Localization.username_empty : string.Empty,
                BindSwitch = bindValue => bindValue ? (false, false) : (true, true)
            };

            // Password has no format rule, only the required check, which treats both a null and a
            // zero-length SecureString as empty; its BindSwitch reacts to WindowsIntegrated the
            // same way Username's does.
            Password = new vmBindable<SecureString, bool>(WindowsIntegrated)
            {
                Getter = () => applicationInfoStore.Password,
                Setter = value => applicationInfoStore.Password = value,
                RequiredValidation = value => value == null || value.Length == 0
                                           ? Localization.password_empty : string.Empty,
                BindSwitch = bindValue => bindValue ? (false, false) : (true, true)
            };

            // Integrated mode is the starting state, and it is also written to
            // applicationInfoStore.Integrated. It is set after Username and Password exist because
            // both were built with WindowsIntegrated as their binding source.
            WindowsIntegrated.Value = true;
        }

        protected override async Task<bool> LoadDataAsync()
        {
            // Joining with a null separator concatenates all arguments, including the executable
            // path, with nothing between them; the directive lookups below search that single
            // string.
            string commandLine = string.Join(null, Environment.GetCommandLineArgs());

            try
            {
                // Windows integration
                bool winInt = commandLine.HasDirective("I", StringComparison.Ordinal);

                // Username
                string username = winInt ? "" : commandLine.GetDirective("U", StringComparison.Ordinal);

                // Neither username nor windows integration present
                if (string.IsNullOrEmpty(username) && !winInt)
                {
                    // No directive was given, so AutoLogin decides between logging in straight
                    // away, which skips the update check, and staying on the form.
                    if (options.Value.AutoLogin)
                    {
                        // Execute is not awaited; the method returns while the login may still be
                        // running.
                        LoginCommand.Execute(this);
                        return true;
                    }
                    
                    // The user logs in by hand, so update info is loaded for the form.
                    await updateService.LoadUpdateInfo();
                    return true;
                }

                // Load data to viewmodel
                WindowsIntegrated.Value = winInt;
                // Username is written after the integrated flag; in integrated mode it becomes an
                // empty string.
                Username.Value = username;

                // If WinInt present, do not wait for password enter
                if (winInt)
                {
                    // No password is needed for integrated login, so the command runs at once
                    // without loading update info.
                    LoginCommand.Execute(this);
                    return true;
                }

                // Only the "U" path reaches this point, which leaves the prefilled form for the
                // user to complete.
                await updateService.LoadUpdateInfo();
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                // Any other exception is shown as an internal error. Cancellation is swallowed
                // silently, and the method reports true on every path.
                await messageService.OpenAsync(Localization.error_internal, MessageType.ERROR, ex);
            }

            return true;
        }

        /// <summary>
        /// Perform property changed on each login element when login execution changed
        /// </summary>
        public void OnLoginIsExecutingChanged()
        {
            // For Username and Password, which are vmValidatable, InvokeChange also reassigns
            // Value, so validation reruns against the new enabled state.
            Username.InvokeChange();
            Password.InvokeChange();
            WindowsIntegrated.InvokeChange();
        }

        public override void Dispose()
        {
            // Detaching before base disposal stops the command from calling into a disposed view
            // model.
            LoginCommand.IsExecutingChanged -= OnLoginIsExecutingChanged;
            base.Dispose();
        }
    }
}
