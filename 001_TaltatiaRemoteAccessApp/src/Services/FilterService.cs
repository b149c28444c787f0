/*
 * Resolves a firm from one of two external ids, or from a firm id, and writes it into a connection
 * filter. The two lookup methods ask the firm service for a firm id and an assistance id, then
 * pass both to SetFirm. SetFirm looks the firm up in the firm store, opens a new connection item
 * when no filter is given, and sets the selected firm and assistance number. Problems are reported
 * through message dialogs, not thrown to callers.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    class FilterService : IFilterService
    {
        private readonly FirmStore firmStore;
        private readonly IConnectionNavigationService connectionNavigationService;
        private readonly IFirmService firmService;
        private readonly IMessageService messageService;
        private readonly ILogger log;

        public FilterService(FirmStore firmStore,
                             IConnectionNavigationService connectionNavigationService,
                             IFirmService firmService,
                             IMessageService messageService,
                             ILogger log)
        {
            this.firmStore = firmStore;            
            this.connectionNavigationService = connectionNavigationService;
            this.firmService = firmService;
            this.messageService = messageService;
            this.log = log;
        }

        /// <summary>
        /// The id goes as GetFirmById's first argument. Cancellations are ignored silently; other
        /// errors, including any thrown inside SetFirm, are logged and shown.
        /// </summary>
        public async Task SetFirmByTeldemexId(vmFilter filter, string teldemexId)
        {
            try
            {
                (var firmId, var assistanceId) = await firmService.GetFirmById(teldemexId, null);
                await SetFirm(filter, firmId, assistanceId);
            }
            catch (TaskCanceledException)
            {
                // Skip failed connection
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to get firm by teldemex id");
                await messageService.OpenAsync(Localization.error_getById, MessageType.ERROR, ex);
                return;
            }
        }

        /// <summary>
        /// Same flow as SetFirmByTeldemexId, with the id passed as GetFirmById's second argument.
        /// </summary>
        public async Task SetFirmByIDTA(vmFilter filter, string idTa)
        {
            try
            {
                (var firmId, var assistanceId) = await firmService.GetFirmById(null, idTa);
                await SetFirm(filter, firmId, assistanceId);
            }
            catch (TaskCanceledException)
            {
                // Skip failed connection
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to get firm by idTa");
                await messageService.OpenAsync(Localization.error_getById, MessageType.ERROR, ex);
                return;
            }
        }

        /// <summary>
        /// Checks run in order: a null or empty firmId reports not found, and an id missing from
        /// FirmStore.Firms reports the privileges error naming that id. A new item is opened only
        /// after both checks pass, so a failed lookup never opens an empty item.
        /// </summary>
        public async Task SetFirm(vmFilter? filter, string firmId, string? assistanceId)
        {
            if(string.IsNullOrEmpty(firmId))
            {
                await messageService.OpenAsync(Localization.error_firm_notFound, MessageType.ERROR);
                return;
            }

            var firm = firmStore.Firms.FirstOrDefault(f => f.Id == firmId);
            if (firm is null)
            {
                await messageService.OpenAsync(string.Format(Localization.error_firm_privileges, firmId), MessageType.ERROR);
                return;
            }

            // With no filter, a new connection item is opened and its filter is used.
            if (filter is null)
            {
                filter = (await connectionNavigationService.OpenConnectionItem(true)).Filter;
            }

            filter.SelectedFirm = firm;
            // A null assistanceId sets an empty string, so a number left from an earlier firm is
            // cleared.
            filter.AssistanceNumber.Value = assistanceId ?? "";

            return;
        }
    }
}
