/*
 * Holds the list of connections shown for one firm, plus the sort state and selection of that
 * list. Update takes a firm and its listing models and replaces the whole collection with view
 * models made by the factory. It marks favourites from the writable Favourites options.
 * LoadingStatus is derived from the collection, so the Connections setter raises it as well.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Utils.Options;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmFirmConnections : vmBase
    {
        private readonly FirmConnectionFactory firmConnectionFactory;
        private readonly IWritableOptions<Favourites> favourites;

        public cmdFirmConnectionConnect ConnectDoubleClickCommand { get; init; }

        private ObservableCollection<vmFirmConnection> connections;
        public ObservableCollection<vmFirmConnection> Connections
        {
            get => connections;
            set
            {
                connections = value;
                OnPropertyChanged(nameof(Connections));
                OnPropertyChanged(nameof(LoadingStatus));
            }
        }

        /// <summary>
        /// Sort state for the view starts with SortDirection false and column index 1; this class
        /// only stores these values and announces their changes.
        /// </summary>
        private bool sortDirection = false;
        public bool SortDirection
        {
            get => sortDirection;
            set
            {
                sortDirection = value;
                OnPropertyChanged(nameof(SortDirection));
            }
        }

        private int sortedColumnIndex = 1;
        public int SortedColumnIndex

        {
            get => sortedColumnIndex;
            set
            {
                sortedColumnIndex = value;
                OnPropertyChanged(nameof(SortedColumnIndex));
            }
        }

        /// <summary>
        /// A null collection means no Update has supplied a list yet (Loading); an empty list gives
        /// Empty, and one or more items give Loaded.
        /// </summary>
        public LoadingStatus LoadingStatus => connections is null ? LoadingStatus.Loading : connections.Count == 0 ? LoadingStatus.Empty : LoadingStatus.Loaded;

        private vmFirmConnection selected;
        public vmFirmConnection Selected
        {
            get => selected;
            set
            {
                selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public vmFirmConnections(FirmConnectionFactory firmConnectionFactory, cmdFirmConnectionConnect connectDoubleClickCommand, IWritableOptions<Favourites> favourites)
        {
            this.firmConnectionFactory = firmConnectionFactory;
            this.favourites = favourites;
            ConnectDoubleClickCommand = connectDoubleClickCommand;
        }

        public void Update(vmFirm firm, List<FirmConnectionListingModel> connections)
        {
            // A null list leaves the current collection untouched, so a view that never received
            // data stays in Loading.
            if (connections == null) return;

            if (connections.Count == 0)
            {
                Connections = new ObservableCollection<vmFirmConnection>();
                return;
            }

            // IsFavourite is asked per connection only when the firm's id is a key in the
            // favourites map; otherwise every item is created with false. The ObservableCollection
            // constructor enumerates the Select at once, so favourites are read at this moment and
            // not later.
            if (favourites.Value.Firms.ContainsKey(firm.Id))
            {
                Connections = new ObservableCollection<vmFirmConnection>(connections.Select((FirmConnectionListingModel fc) => firmConnectionFactory.Create(firm, fc, favourites.Value.IsFavourite(firm.Id, fc.Id))));
            }
            else
            {
                Connections = new ObservableCollection<vmFirmConnection>(connections.Select((FirmConnectionListingModel fc) => firmConnectionFactory.Create(firm, fc, false)));
            }
        }
    }
}
