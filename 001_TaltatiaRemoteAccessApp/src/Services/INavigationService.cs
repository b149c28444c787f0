/*
 * Navigation contract with a single parameterless, void Navigate method.
 */
namespace Taltatia.RemoteAccess.App.Services
{
    internal interface INavigationService
    {
        void Navigate();
    }
}
