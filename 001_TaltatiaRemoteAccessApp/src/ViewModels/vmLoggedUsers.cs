/*
 * Holds a list of logged users with an optional display limit, exposing the full list, a possibly
 * truncated one, and whether entries were cut off. Every setter raises the derived properties that
 * depend on it. CreateCopy gives a second view of the same data with its own limit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmLoggedUsers : vmBase
    {
        private ObservableCollection<vmLoggedUser> loggedUsers;
        public ObservableCollection<vmLoggedUser> LoggedUsers
        {
            get => loggedUsers;
            set
            {
                loggedUsers = value;
                OnPropertyChanged(nameof(LoggedUsers));
                OnPropertyChanged(nameof(LoggedUsersToShow));
                OnPropertyChanged(nameof(LoadingStatus));
                OnPropertyChanged(nameof(HasMoreThanMax));
            }
        }

        private int maxCount;
        public int MaxCount
        {
            get => maxCount;
            set
            {
                maxCount = value;
                OnPropertyChanged(nameof(MaxCount));
                OnPropertyChanged(nameof(LoggedUsersToShow));
                OnPropertyChanged(nameof(HasMoreThanMax));
            }
        }

        public LoadingStatus LoadingStatus => loggedUsers is null ? LoadingStatus.Loading : loggedUsers.Count == 0 ? LoadingStatus.Empty : LoadingStatus.Loaded;

        /// <summary>
        /// With MaxCount 0 (no limit) this is false, as LoggedUsersToShow then shows every entry.
        /// </summary>
        public bool HasMoreThanMax => loggedUsers is not null && maxCount > 0 && loggedUsers.Count > maxCount;

        public ObservableCollection<vmLoggedUser> LoggedUsersToShow
        {
            get
            {
                if (loggedUsers is null)
                    return null;

                // MaxCount 0 means no limit, and a list that fits is returned as the same
                // instance. Otherwise each read builds a new collection of the first MaxCount
                // items: 7 users with MaxCount 5 give 5 items, and HasMoreThanMax is true.
                if (maxCount == 0 || loggedUsers.Count <= maxCount)
                    return loggedUsers;

                return new ObservableCollection<vmLoggedUser>(loggedUsers.Take(maxCount));
            }
        }

        public vmLoggedUsers(int maxCount = 0)
        {
            MaxCount = maxCount;
        }

        public void Update(List<Models.LoggedUserModel> loggedUsers)
        {
            // A null list keeps the current state, and an empty list switches LoadingStatus to
            // Empty.
            if (loggedUsers == null) return;

            if (loggedUsers.Count == 0)
            {
                LoggedUsers = new ObservableCollection<vmLoggedUser>();
                return;
            }

            LoggedUsers = new ObservableCollection<vmLoggedUser>(loggedUsers.Select((Models.LoggedUserModel lu) => new vmLoggedUser(lu)));

        }

        public vmLoggedUsers CreateCopy(int maxCount = 0)
        {
            // The copy is assigned the same collection instance, not a cloned one; only the limit
            // differs.
            return new vmLoggedUsers
            {
                LoggedUsers = loggedUsers,
                MaxCount = maxCount
            };
        }

    }
}
