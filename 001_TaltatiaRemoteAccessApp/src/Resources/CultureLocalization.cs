/*
 * Switches the UI language among a fixed list of cultures. Either ChangeCulture overload sets
 * Localization.Culture and then refreshes the ObjectDataProvider held under the "Localization"
 * application resource, so anything bound through it reads its strings again. A request for an
 * unsupported culture changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Resources
{
    internal class CultureLocalization
    {
        // Properties

        #region Properties

        static ObjectDataProvider resourceProvider;

        public static ObjectDataProvider ResourceProvider
        {
            // Looked up on first access and cached after that; FindResource throws if no
            // application resource has that key.
            get { return resourceProvider ?? (resourceProvider = (ObjectDataProvider)System.Windows.Application.Current.FindResource("Localization")); }
        }

        public static List<CultureInfo> SupportedCultures { get; private set; } = new List<CultureInfo> {

            CultureInfo.GetCultureInfo("cs"),
            CultureInfo.GetCultureInfo("en"),

            };

        #endregion



        // Methods

        #region Methods

        public Localization GetResourceInstance()
        {
            return new Localization();
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            // Cultures compare by name, so a specific culture such as cs-CZ does not match the
            // neutral "cs" and is ignored.
            if (SupportedCultures.Contains(culture))
            {
                Localization.Culture = culture;

                ResourceProvider.Refresh();
            }
        }

        public static void ChangeCulture(string twoLetterISO)
        {
            // Exact, case-sensitive match on the two-letter code: "en" selects English, while "EN"
            // or null finds nothing and leaves the culture unchanged.
            CultureInfo culture = SupportedCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == twoLetterISO);

            if (culture != null)
            {
                Localization.Culture = culture;

                ResourceProvider.Refresh();
            }
        }

        #endregion
    }
}
