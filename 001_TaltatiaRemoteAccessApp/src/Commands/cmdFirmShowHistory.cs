using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to show the history (logged users) if firm is not executed
    /// </summary>
    class cmdFirmShowHistory : cmdBase
    {
        private readonly IDisplayService displayService;

        /// <summary>
        /// Constructor to initialize the command
        /// </summary>
        /// <param name="displayService">instance of <see cref="IDisplayService"/></param>
        public cmdFirmShowHistory(IDisplayService displayService)
        {
            this.displayService = displayService;
        }
        
        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            return (   parameter is vmFirm 
                    && base.CanExecute(parameter));
        }

        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            if (!(parameter is vmFirm firm))
            {
                throw new ArgumentException($"{nameof(cmdFirmShowHistory)} requires CommandParameter of type {nameof(vmFirm)}", nameof(parameter));
            }
            
            var title = $"{firm.Name} - {Localization.loggedUsers}";
            // The window gets a copy of LoggedUsers so a later refresh does not change a list
            // already on screen; the returned task is discarded, so Execute does not wait for the
            // window and its failures are not observed here.
            _ = displayService.OpenWindowAsync(firm.LoggedUsers.CreateCopy(), title);            
        }
    }
}
