using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    /// <summary>
    /// Called each time a view appears, to start loading its data.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// Task that invokes the view model's data loading.
        /// </summary>
        Task OnAppearingAsync();
    }
}
