/*
 * Describes one notification: its text, its type, whether the user may close it, its close command
 * and an optional action command with a label. The shorter constructor sets HasActionCommand to
 * false, and the longer one chains to it and then switches it on with the action.
 */
using Taltatia.RemoteAccess.App.Commands;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmNotification : vmBase
    {
        //notification message
        public string Message { get; init; }
        //notification type
        public NotificationType Type { get; init; }
        //can be closed by user
        public bool CanBeClosed { get; init; }

        //has action
        public bool HasActionCommand { get; init; }
        //close command
        public cmdNotificationClose CloseCommand { get; init; }
        //action command
        public cmdBase ActionCommand { get; init; }
        //action command name
        public string ActionCommandLabel { get; init; }

        public vmNotification(string message, NotificationType type, bool canBeClosed, cmdNotificationClose closeCommand)
        {
            Message = message;
            Type = type;
            CanBeClosed = canBeClosed;
            HasActionCommand = false;
            CloseCommand = closeCommand;
        }

        /// <summary>
        /// Chains to the basic constructor first, then overrides HasActionCommand; the order
        /// matters because the base call sets it to false.
        /// </summary>
        public vmNotification(string message, NotificationType type, bool canBeClosed, cmdNotificationClose closeCommand, cmdBase actionCommand, string actionCommandLabel)
            : this(message, type, canBeClosed, closeCommand)
        {
            HasActionCommand = true;
            ActionCommand = actionCommand;
            ActionCommandLabel = actionCommandLabel;
        }
    }
}
