/*
 * Edits an existing firm connection in three steps: it loads the connection's details from the
 * firm service, opens an edit window on a model built from the loaded connection, and posts the
 * changes back if the window is confirmed. While this runs, the connection's IsEditing flag is
 * set, and each handled exit path clears it and raises CanExecuteChanged so bound controls
 * re-evaluate. A load failure aborts the edit with an error message. An update failure is
 * reported, but the edit still ends through the normal cleanup. Cancellation at either network
 * step clears the flag and rethrows.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to edit existing remote connection
    /// </summary>
    class cmdFirmConnectionEdit : cmdNetworkBaseAsync
    {
        private readonly ConnectionNavigationStore connectionNavigationStore;
        private readonly FirmConnectionFactory firmConnectionFactory;
        private readonly IFirmService firmService;
        private readonly IMessageService messageService;
        private readonly IEditService editService;
        private readonly Serilog.ILogger log;

        /// <summary>
        /// Constructor to initialize the command
        /// </summary>
        /// <param name="connectionNavigationStore">instance of <see cref="ConnectionNavigationStore"/></param>
        /// <param name="firmConnectionFactory">instance of <see cref="FirmConnectionFactory"/></param>
        /// <param name="firmService">instance of <see cref="IFirmService"/></param>
        /// <param name="messageService">instance of <see cref="IMessageService"/></param>
        /// <param name="log">instance of <see cref="Serilog.ILogger"/></param>
        public cmdFirmConnectionEdit(ConnectionNavigationStore connectionNavigationStore,
                                     FirmConnectionFactory firmConnectionFactory,
                                     IFirmService firmService,
                                     IMessageService messageService,
                                     IEditService editService,
                                     Serilog.ILogger log)
        {
            this.connectionNavigationStore = connectionNavigationStore;
            this.firmConnectionFactory = firmConnectionFactory;
            this.firmService = firmService;
            this.messageService = messageService;
            this.editService = editService;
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
                throw new ArgumentException($"{nameof(cmdFirmConnectionEdit)} requires CommandParameter of type {nameof(vmFirmConnection)}", nameof(parameter));
            }

            // The assistance number sent with the load comes from the filter of the item selected
            // in the navigation store, not from the parameter.
            vmFilter filter = connectionNavigationStore.SelectedConnectionItem.Filter;

            // IsEditing is set before the first await, and RaiseCanExecuteChanged follows so the
            // UI queries CanExecute again while the edit is in progress.
            firmConnection.IsEditing = true;
            RaiseCanExecuteChanged();

            //Loading connection details
            try
            {
                // CreateEdit runs only after this load succeeds, so it works on whatever the load
                // has written to firmConnection.
                await firmService.LoadConnectionDetail(  firmConnection.Firm, firmConnection, Status.ConnectionChange, filter.AssistanceNumber.Value);
            }
            catch (TaskCanceledException)
            {
                // A cancelled network wait ends the edit too.
                firmConnection.IsEditing = false;
                RaiseCanExecuteChanged();
                throw;
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed to load connection detail on edit");
                // A load error ends the command once the message closes, without opening the
                // editor.
                await messageService.OpenAsync(Localization.error_connection_detail, MessageType.ERROR, ex);
                firmConnection.IsEditing = false;
                RaiseCanExecuteChanged();
                return;
            }
            
            // The edit model is built from the connection after loading, and its Name value
            // supplies the window title.
            vmFirmConnectionEdit firmConnectionEdit = firmConnectionFactory.CreateEdit(firmConnection);

            //Open editor
            var title = $"{firmConnection.Firm.Name} - {firmConnectionEdit.Name.Value}";
            // A window that returns false drops the edit without any update call.
            if (!await editService.OpenWindowAsync(firmConnectionEdit, title, firmConnectionEdit.Validate))
            {
                firmConnection.IsEditing = false;
                RaiseCanExecuteChanged();
                return;
            }

            //Post changed connection to firm
            try
            {
                // The edited model, not firmConnection itself, is sent together with the
                // connection's Firm.
                await firmService.UpdateConnection(firmConnection.Firm, firmConnectionEdit);
            }
            catch (TaskCanceledException)
            {
                // This cleanup mirrors the load step: the flag is cleared and CanExecuteChanged
                // raised before the cancellation is rethrown to the caller.
                firmConnection.IsEditing = false;
                RaiseCanExecuteChanged();
                throw;
            }
            catch (Exception ex) when (ex is not TaskCanceledException)
            {
                log.Error(ex, "Failed update connection detail");
                await messageService.OpenAsync(Localization.error_connection_update, MessageType.ERROR, ex);
            }

            // Reached after both a successful update and a handled update error.
            firmConnection.IsEditing = false;
            RaiseCanExecuteChanged();
        }
    }
}
