using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to refresh logged users (history) of command is executed on firm
    /// </summary>
    class cmdFirmRefreshHistory : cmdNetworkBaseAsync
    {
        private readonly IFirmService firmService;
        private readonly IMessageService messageService;
        private readonly Serilog.ILogger log;

        /// <summary>
        /// Constructor to initialize the command
        /// </summary>
        /// <param name="firmService">instance of <see cref="IFirmService"/></param>
        /// <param name="messageService">instance of <see cref="IMessageService"/></param>
        /// <param name="log">instance of <see cref="Serilog.ILogger"/></param>
        public cmdFirmRefreshHistory(IFirmService firmService, IMessageService messageService, Serilog.ILogger log)
        {
            this.firmService = firmService;
            this.messageService = messageService;
            this.log = log;
        }
        
        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            return (   parameter is vmFirm 
                    && base.CanExecute(parameter));
        }

        /// <inheritdoc/>
        public override async Task ExecuteAsync(object parameter)
        {
            // A parameter of any other type throws instead of doing nothing, even though
            // CanExecute would have disabled the command.
            if (!(parameter is vmFirm selectedFirm))
            {
                throw new ArgumentException($"{nameof(cmdFirmRefreshHistory)} requires CommandParameter of type {nameof(vmFirm)}", nameof(parameter));
            }
            
            try
            {
                // Only non-cancellation failures are reported; a cancellation escapes before the
                // change notification below.
                await firmService.LoadLoggedUsers(selectedFirm);
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to load logged users");
                // After an error is shown, execution continues, so the list is re-announced even
                // if loading failed.
                await messageService.OpenAsync(Localization.error_firm_loggedUsers, MessageType.ERROR, ex);
            }

            //Update user logged - last logged is first
            selectedFirm.InvokePropertyChanged(nameof(vmFirm.LoggedUsers));
        }
    }
}
