/*
 * Deletes a firm connection after the user confirms it. The confirmation text is built from the
 * connection's Id and Name, and the delete is sent to the firm service for the connection's own
 * Firm. A failed delete is logged and reported in an error message, while a cancelled one
 * propagates. Afterwards the command raises CanExecuteChanged so bound controls query CanExecute
 * again.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to delete existing remote connection
    /// </summary>
    class cmdFirmConnectionDelete : cmdNetworkBaseAsync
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
        public cmdFirmConnectionDelete(IFirmService firmService, IMessageService messageService, Serilog.ILogger log)
        {
            this.firmService = firmService;
            this.messageService = messageService;
            this.log = log;
        }

        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            return (  parameter is vmFirmConnection 
                    && base.CanExecute(parameter));
        }

        /// <inheritdoc/>
        public override async Task ExecuteAsync(object parameter)
        {
            if (!(parameter is vmFirmConnection firmConnection))
            {
                throw new ArgumentException($"{nameof(cmdFirmConnectionDelete)} requires CommandParameter of type {nameof(vmFirmConnection)}", nameof(parameter));
            }

            // The localized text is a format string taking the Id as argument 0 and the Name as
            // argument 1; a declined confirmation returns before the firm service is called.
            if (!await this.messageService.OpenAsync(String.Format(Localization.dialog_connection_delete, firmConnection.Id, firmConnection.Name), MessageType.CONFIRM))
            {
                return;
            }
            try
            {
                await firmService.DeleteConnection(firmConnection.Firm, firmConnection);
            }
            catch (Exception ex) when(ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to delete connection");
                await messageService.OpenAsync(Localization.error_connection_delete, MessageType.ERROR, ex);
            }
            // Reached after a successful delete or a handled error, but skipped when a
            // TaskCanceledException escapes the try block.
            RaiseCanExecuteChanged();
        }
    }
}
