/*
 * Base view model that raises property-change notifications and loads its data on appearing.
 * OnAppearingAsync calls the overridable LoadDataAsync each time until one call returns true, then
 * skips further loads.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    abstract class vmBase : INotifyPropertyChanged, IDisposable, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;


        protected vmBase()
        {
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void InvokePropertyChanged(string name)
        {
            OnPropertyChanged(name);
        }

        private bool isRefreshRequired = true;

        public async Task OnAppearingAsync()
        {
            if (!isRefreshRequired)
            {
                return;
            }

            // A false result leaves the flag set, so the next appearance retries the load.
            if (await LoadDataAsync())
            {
                isRefreshRequired = false;
            }
        }

        /// <summary>
        /// The default returns true without loading anything, so a subclass that does not override
        /// this is marked loaded on its first appearance.
        /// </summary>
        protected virtual Task<bool> LoadDataAsync()
        {
            return Task.FromResult<bool>(true);
        }

        public virtual void Dispose()
        {
        }
    }
}
