/*
 * Switches the application between a light and a dark resource dictionary, loading each from its
 * XAML resource on first use and caching it. LoadTheme always returns the same container,
 * replacing only its merged dictionaries so holders of that container see the change, then raises
 * ThemeUpdated.
 */
using System;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services
{
    class ThemeService : IThemeService
    {
        private readonly Uri lightUri = new Uri("Taltatia.RemoteAccess.App;component/Resources/Themes/Light.xaml", UriKind.Relative);

        private readonly Uri darkUri = new Uri("Taltatia.RemoteAccess.App;component/Resources/Themes/Dark.xaml", UriKind.Relative);

        private ResourceDictionary lightTheme;

        private ResourceDictionary darkTheme;

        private readonly ResourceDictionary themeDictionary = new();

        /// <summary>
        /// Static, so handlers hear every instance's changes and stay referenced until they
        /// unsubscribe.
        /// </summary>
        public static event Action ThemeUpdated;

        public ResourceDictionary LoadTheme(bool darkMode)
        {
            if (darkMode)
            {
                if (darkTheme == null)
                {
                    darkTheme = (ResourceDictionary)Application.LoadComponent(darkUri);
                }

                // Clearing first keeps exactly one theme merged at a time.
                themeDictionary.MergedDictionaries.Clear();
                themeDictionary.MergedDictionaries.Add(darkTheme);
            }
            else
            {
                if (lightTheme == null)
                {
                    lightTheme = (ResourceDictionary)Application.LoadComponent(lightUri);
                }

                themeDictionary.MergedDictionaries.Clear();
                themeDictionary.MergedDictionaries.Add(lightTheme);
            }

            ThemeUpdated?.Invoke();

            return themeDictionary;
        }
    }
}
