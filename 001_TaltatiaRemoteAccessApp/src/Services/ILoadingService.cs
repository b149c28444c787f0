/*
 * Contract with a single method that loads resources; it takes no inputs and returns nothing.
 */
namespace Taltatia.RemoteAccess.App.Services
{
    internal interface ILoadingService
    {
        void LoadResources();
    }
}
