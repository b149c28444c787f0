using Taltatia.RemoteAccess.App.ViewModels;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    /// <summary>
    /// Keeps every connection instance either in a tab or in a popout window, and moves it between
    /// the two.
    /// </summary>
    internal interface IConnectionNavigationService
    {
        /// <summary>
        /// Creates new ConnectionItem view model
        /// </summary>
        /// <returns>vmConnectionItem</returns>
        public Task<vmConnectionItem> OpenConnectionItem(bool newFilter = true);

        /// <summary>
        /// Highlight opened tabs or popouted window with given connection instance.
        /// </summary>
        /// <param name="connectionItem">connection instance</param>
        public void Focus(vmConnectionItem connectionItem);

        /// <summary>
        /// Set focus to popout window
        /// </summary>
        /// <param name="connectionItemPopout">popout window</param>
        public void Focus(vmWindow<vmConnectionItem> connectionItemPopout);

        /// <summary>
        /// Popouts connection instance into detached window.
        /// </summary>
        /// <param name="connectionItem">connection instance</param>
        public Task Popout(vmConnectionItem connectionItem);

        /// <summary>
        /// Closes connection instance.
        /// </summary>
        /// <param name="connectionItem">connection instance</param>
        public Task CloseConnectionItem(vmConnectionItem connectionItem);

        /// <summary>
        /// Pops connection instance back int the app.
        /// </summary>
        /// <param name="connectionItemPopout">popout window with connection instance inside</param>
        public void Popin(vmWindow<vmConnectionItem> connectionItemPopout);
    }
}
