/*
 * Keeps the firm view models in FirmStore in step with IDataService and forwards connection loads,
 * edits and deletes for one firm. LoadFirms merges the reply into the existing vmFirm list and
 * hands the result back to the store sorted by name. The single-firm Load methods push fetched
 * data into that firm's own view model or collections. Add, update and delete each call the data
 * service first and then reload the firm's connection list, so the list matches the server after
 * every change.
 */
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services;

internal class FirmService : IFirmService
{
    private readonly FirmStore firmStore;
    private readonly FirmFactory firmFactory;
    private readonly IDataService dataService;

    public FirmService(FirmStore firmStore, FirmFactory firmFactory, IDataService dataService)
    {
        this.firmStore = firmStore;
        this.firmFactory = firmFactory;
        this.dataService = dataService;
    }

    /// <summary>
    /// Merges by id instead of rebuilding: matching vmFirm objects are updated in place, unknown
    /// ids get a new view model from FirmFactory, and ids no longer returned are dropped. For
    /// example, a store holding ids 1, 2 and 3 and a reply of 1, 3 and 4 updates 1 and 3, adds 4
    /// and then removes 2.
    /// </summary>
    public async Task LoadFirms()
    {
        List<FirmListingModel> firms = (await dataService.GetFirmsAsync()).ToList();

        // An empty reply clears the store and skips the merge.
        if (firms.Count == 0)
        {
            firmStore.Update(Enumerable.Empty<vmFirm>());
            return;
        }

        List<vmFirm> current = firmStore.Firms.ToList();

        foreach (var firm in firms)
        {
            // New firms are appended to current, so a duplicate id later in the reply finds the
            // entry added for its first occurrence and is updated rather than added twice.
            var existingFirm = current.FirstOrDefault(f => f.Id == firm.Id);

            if (existingFirm != null)
            {
                existingFirm.UpdateModel(firm);
            }
            else
            {
                current.Add(firmFactory.Create(firm));
            }
        }

        // Removal can only be needed when more firms remain than distinct ids were returned. Every
        // returned id is by now in current, so a smaller reply is the only sign of stale entries.
        if (firms.Select(f => f.Id).Distinct().Count() < current.Count)
        {
            // The ToList copy lets entries be removed from current while the stale set is
            // enumerated.
            foreach (var firm in current.Where(f => firms.All(m => m.Id != f.Id)).ToList())
            {
                current.Remove(firm);
            }
        }

        firmStore.Update(current.OrderBy(f => f.Name));
    }

    public async Task LoadConnections(vmFirm firm)
    {
        var connections = await dataService.GetConnectionsAsync(firm.Id);
        firm.Connections.Update(firm, connections.ToList());
    }

    public async Task LoadLoggedUsers(vmFirm firm)
    {
        var loggedUsers = await dataService.GetLoggedUsersAsync(firm.Id);
        firm.LoggedUsers.Update(loggedUsers.ToList());
    }

    public async Task LoadFirmDetail(vmFirm firm)
    {
        var firmDetail = await dataService.GetFirmDetailAsync(firm.Id);
        firm.UpdateModel(firmDetail);
    }

    public async Task LoadConnectionDetail(vmFirm firm, vmFirmConnection firmConnection, Status status, string assistanceNumber)
    {
        var connectionDetail =
                await dataService.GetConnectionDetailAsync(firm.Id, firmConnection.Id, status, assistanceNumber, firmConnection.ConnectionId);
        firmConnection.UpdateModel(connectionDetail);
    }

    /// <summary>
    /// Delete, add and update reload the connection list only after the save or delete call
    /// returns, so a throwing call skips the reload.
    /// </summary>
    public async Task DeleteConnection(vmFirm firm, vmFirmConnection firmConnection)
    {
        await dataService.DeleteConnectionAsync(firm.Id, firmConnection.Id);
        await LoadConnections(firm);
    }

    public async Task AddConnection(vmFirm firm, vmFirmConnectionEdit firmConnection)
    {
        var firmConnectionListingModel = ListingModelFromEditViewModel(firmConnection);
        var firmConnectionDetailModel = DetailModelFromEditViewModel(firmConnection);
        // The final true marks a new connection, while UpdateConnection passes false to the same
        // call. The second argument is whether the firm's NDA text is non-empty.
        await dataService.SaveConnectionAsync(firm.Id, !string.IsNullOrEmpty(firm.NDA), firmConnectionListingModel, firmConnectionDetailModel, true);
        await LoadConnections(firm);
    }

    public async Task UpdateConnection(vmFirm firm, vmFirmConnectionEdit firmConnection)
    {
        var firmConnectionListingModel = ListingModelFromEditViewModel(firmConnection);
        var firmConnectionDetailModel = DetailModelFromEditViewModel(firmConnection);
        await dataService.SaveConnectionAsync(firm.Id, !string.IsNullOrEmpty(firm.NDA), firmConnectionListingModel, firmConnectionDetailModel, false);
        await LoadConnections(firm);
    }

    /// <summary>
    /// At least one id must be given; with both null the method throws ArgumentException before any
    /// request is made.
    /// </summary>
    public async Task<(string, string)> GetFirmById(string? teldemexId = null, string? idTa = null)
    {
        if (teldemexId == null && idTa == null)
            throw new ArgumentException("Internal error: teldemexId or IdTa must be set");

        return await dataService.GetFirmIdByIdAsync(teldemexId, idTa);
    }

    /// <summary>
    /// Id and Reason come from the wrapped FirmConnection rather than from an edit field; the rest
    /// are the edited values.
    /// </summary>
    private static FirmConnectionListingModel ListingModelFromEditViewModel(vmFirmConnectionEdit firmConnection)
    {
        return new()
        {
            AccessFor = firmConnection.AccessFor.Value,
            Accessibility = firmConnection.Accessibility.Value,
            AccessLevel = firmConnection.AccessLevel.Value,
            AccountValidity = firmConnection.AccountValidity.Value,
            ConnectionType = firmConnection.ConnectionType.Value,
            Contact = firmConnection.Contact.Value,
            ExternalNotice = firmConnection.ExternalNotice.Value,
            Id = firmConnection.FirmConnection.Id,
            Name = firmConnection.Name.Value,
            Reason = firmConnection.FirmConnection.Reason,
            Target = firmConnection.Target.Value,
            DefaultType = firmConnection.DefaultType.Value
        };
    }

    /// <summary>
    /// Approve, IdLink and NDA are copied from the wrapped FirmConnection, and
    /// RequestedConnectionID is always sent as its default value; the other fields come from the
    /// edit form.
    /// </summary>
    private static FirmConnectionDetailModel DetailModelFromEditViewModel(vmFirmConnectionEdit firmConnection)
    {
        return new()
        {
            Approve = firmConnection.FirmConnection.Approve,
            ConnectionType = firmConnection.ConnectionType.Value,
            Domain = firmConnection.Domain.Value,
            ExeParams = firmConnection.ExeParams.Value,
            IdLink = firmConnection.FirmConnection.IdLink,
            InternalNotice = firmConnection.InternalNotice.Value,
            IpAddress = firmConnection.IpAddress.Value,
            NDA = firmConnection.FirmConnection.NDA,
            Password = firmConnection.Password.Value,
            RequestedConnectionID = default,
            Text = firmConnection.Text.Value,
            Username = firmConnection.Username.Value,
            ValidFrom = firmConnection.ValidFrom.Value,
            ValidUntil = firmConnection.ValidUntil.Value
        };
    }
}
