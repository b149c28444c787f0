/*
 * Sets a filter view model's firm in one of three ways: by Teldemex id, by IDTA, or directly by
 * firm id with an optional assistance id.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IFilterService
    {
        public Task SetFirmByTeldemexId(vmFilter filter, string teldemexId);

        public Task SetFirmByIDTA(vmFilter filter, string idTa);

        public Task SetFirm(vmFilter filter, string firmId, string assistanceId = null);
    }
}
