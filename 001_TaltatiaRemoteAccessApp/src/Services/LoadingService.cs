/*
 * Rebuilds the application's merged resource dictionaries from XAML files in this assembly, plus
 * the theme that IThemeService picks from the DarkMode option.
 */
using Taltatia.RemoteAccess.App.Options;

namespace Taltatia.RemoteAccess.App.Services;

internal class LoadingService : ILoadingService
{
    private readonly IThemeService themeService;
    private readonly Utils.Options.IWritableOptions<KraOptions> options;
    
    public LoadingService(IThemeService themeService, Utils.Options.IWritableOptions<KraOptions> options)
    {
        this.themeService = themeService;
        this.options = options;
    }
    
    /// <summary>
    /// Clearing first makes a repeated call replace the set instead of duplicating it. Order
    /// matters: when keys repeat across merged dictionaries, WPF uses the one added last, and the
    /// theme sits after Colors and before Values, Styles and DataGridStyle.
    /// </summary>
    public void LoadResources()
    {
        var resources = Application.Current.Resources.MergedDictionaries;
        resources.Clear();
        
        resources.Add(LoadDictionary("/Resources/Localization/LocalizationProvider.xaml"));
        resources.Add(LoadDictionary("/Resources/DataTemplates.xaml"));
        resources.Add(LoadDictionary("/Resources/Converters.xaml"));
        resources.Add(LoadDictionary("/Resources/Paths.xaml"));
        resources.Add(LoadDictionary("/Resources/Colors.xaml"));
        resources.Add(themeService.LoadTheme(this.options.Value.DarkMode));
        resources.Add(LoadDictionary("/Resources/Values.xaml"));
        resources.Add(LoadDictionary("/Resources/Styles.xaml"));
        resources.Add(LoadDictionary("/Resources/DataGridStyle.xaml"));
    }

    private static ResourceDictionary LoadDictionary(string path)
    {
        // Builds a pack-relative component Uri inside this assembly. For example,
        // "/Resources/Paths.xaml" becomes
        // "Taltatia.RemoteAccess.App;component/Resources/Paths.xaml".
        return (ResourceDictionary) Application.LoadComponent(new Uri("Taltatia.RemoteAccess.App;component" + path, UriKind.Relative));
    }
}
