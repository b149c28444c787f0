/*
 * Creates a new connection under a firm. An empty edit model is built for the firm and shown in an
 * edit window that checks input with the model's Validate method. If the window is confirmed, the
 * model is posted to the firm service. A declined window ends the command with nothing saved. Save
 * failures are logged and shown to the user as an error message, while cancellation propagates.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to create a new connection on firm
    /// </summary>
    class cmdFirmConnectionCreate : cmdNetworkBaseAsync
    {
        private readonly FirmConnectionFactory firmConnectionFactory;
        private readonly IFirmService firmService;
        private readonly IMessageService messageService;
        private readonly IEditService editService;
        private readonly Serilog.ILogger log;

        /// <summary>
        /// Constructor to initialize the command
        /// </summary>
        /// <param name="firmService">instance of <see cref="IFirmService"/></param>
        /// <param name="messageService">instance of <see cref="IMessageService"/></param>
        /// <param name="log">instance of <see cref="Serilog.ILogger"/></param>
        public cmdFirmConnectionCreate(FirmConnectionFactory firmConnectionFactory, IFirmService firmService, IMessageService messageService, IEditService editService, Serilog.ILogger log)
        {
            this.firmConnectionFactory = firmConnectionFactory;
            this.firmService = firmService;
            this.messageService = messageService;
            this.editService = editService;
            this.log = log;
        }

        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            return (  parameter is vmFirm 
                    && base.CanExecute(parameter));
        }

        /// <inheritdoc/>
        public override async Task ExecuteAsync(object parameter)
        {
            if (!(parameter is vmFirm firm))
            {
                throw new ArgumentException($"{nameof(cmdFirmConnectionCreate)} requires CommandParameter of type {nameof(vmFirm)}", nameof(parameter));
            }
            // The factory builds the model from the firm, and this same instance is both shown in
            // the window and posted afterwards, so the user's input reaches AddConnection through
            // it.
            vmFirmConnectionEdit firmConnectionEdit = firmConnectionFactory.CreateEmptyEdit(firm);

            var title = $"{firm.Name} - {Localization.connection_new}";
            // Validate is handed to the edit service together with the model and title, and a
            // false result from the window returns before any network call.
            if (!await editService.OpenWindowAsync(firmConnectionEdit, title, firmConnectionEdit.Validate))
            {
                return;
            }

            //Post new connection to firm
            try
            {
                await firmService.AddConnection(firm, firmConnectionEdit);
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to save connection");
                await messageService.OpenAsync(Localization.error_connection_save, MessageType.ERROR, ex);
            }
        }
    }
}
