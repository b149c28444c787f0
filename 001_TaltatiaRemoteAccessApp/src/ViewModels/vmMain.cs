/*
 * Root view model for the main window. It holds only the navigation, modal and notification stores
 * and the settings, minimize and maximize commands it is given, so the view binds to them
 * directly. It has no logic or state of its own beyond these init-only references.
 */
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Commands;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmMain : vmBase
    {
        public NavigationStore NavigationStore { get; init; }
        public ModalStore ModalStore { get; init; }
        public NotificationStore NotificationStore { get; init; }

        public cmdSettingsOpen SettingsCommand { get; init; }
        public cmdWindowMinimize MinimizeCommand { get; init; }
        public cmdWindowMaximize MaximizeCommand { get; init; }

        public vmMain(NavigationStore navigationStore, ModalStore modalStore, NotificationStore notificationStore, cmdSettingsOpen settingsCommand, cmdWindowMinimize minimizeCommand, cmdWindowMaximize maximizeCommand)
        {
            NavigationStore = navigationStore;
            NotificationStore = notificationStore;
            ModalStore = modalStore;
            SettingsCommand = settingsCommand;
            MinimizeCommand = minimizeCommand;
            MaximizeCommand = maximizeCommand;
        }
    }
}
