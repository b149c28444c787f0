/*
 * Loads a WPF ResourceDictionary theme, chosen by the dark flag.
 */
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IThemeService
    {
        ResourceDictionary LoadTheme(bool dark);
    }
}
