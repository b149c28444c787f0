/*
 * Read-only view model over one logged-user model: every property reads the stored model on each
 * access, and none raises change notifications, since the readonly model field is never replaced.
 */
using System;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmLoggedUser : vmBase
    {
        private readonly Models.LoggedUserModel loggedUser;

        public string Username => loggedUser.Username;

        public DateTime LoggedFrom => loggedUser.LoggedFrom;

        public DateTime LoggedUntil => loggedUser.LoggedUntil;

        public string ConnectionType => loggedUser.ConnectionType;

        public string Status => loggedUser.Status;

        public bool NDA => loggedUser.NDA;

        public vmLoggedUser(Models.LoggedUserModel loggedUser)
        {
            this.loggedUser = loggedUser;
        }
    }
}
