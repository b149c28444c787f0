/*
 * Home screen view model that exposes the connection navigation store and the add command, and on
 * load handles remote links and announces changed settings.
 */
using System;
using System.Threading.Tasks;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmHome : vmBase
    {
        private readonly INotificationService notificationService;
        private readonly IMessageService messageService;
        private readonly IRemoteLinkService remoteLinkService;

        public ConnectionNavigationStore ConnectionNavigationStore { get; init; }

        public cmdConnectionItemAdd AddConnectionItemCommand { get; init; }

        public vmHome(ConnectionNavigationStore connectionNavigationStore, cmdConnectionItemAdd addConnectionItemCommand, INotificationService notificationService, IMessageService messageService, IRemoteLinkService remoteLinkService)
        {
            ConnectionNavigationStore = connectionNavigationStore;
            AddConnectionItemCommand = addConnectionItemCommand;
            this.notificationService = notificationService;
            this.messageService = messageService;
            this.remoteLinkService = remoteLinkService;
        }

        /// <summary>
        /// Processes pending remote links first, then waits two seconds before showing the
        /// settings-updated notice, which appears only when KraOptions.OptionsUpdated is set. Any
        /// exception from these steps is caught and shown as an internal error message. The method
        /// returns true in every case, including after an error.
        /// </summary>
        protected override async Task<bool> LoadDataAsync()
        {
            try 
            {
                remoteLinkService.Process();

                await Task.Delay(2000);

                if (KraOptions.OptionsUpdated)
                    notificationService.Show(Resources.Localization.notification_settingUpdated, NotificationType.INFO, true);
            }
            catch (Exception e) { await messageService.OpenAsync(Resources.Localization.error_internal, MessageType.ERROR, e); }

            return true;
        }
    }
}
