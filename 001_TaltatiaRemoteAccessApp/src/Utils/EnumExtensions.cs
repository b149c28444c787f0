/*
 * Looks up localized display names for enum values in the Localization resources and caches them
 * per culture, clearing the cache whenever Localization.Culture changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Taltatia.RemoteAccess.App.Resources;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// Keyed by "EnumType.Value", for example "Color.Red", and only valid for cacheCulture.
        /// </summary>
        private static readonly Dictionary<string, string> displayNameCache = new();
        private static System.Globalization.CultureInfo cacheCulture;

        public static string DisplayName(this Enum value)
        {
            var enumName = value.GetType().Name;
            var fullIndex = $"{enumName}.{value}";

            if (cacheCulture != Localization.Culture)
            {
                displayNameCache.Clear();
                cacheCulture = Localization.Culture;
            }

            if (displayNameCache.ContainsKey(fullIndex))
            {
                return displayNameCache[fullIndex];
            }

            // The resource key is the type name with its first letter lowered, plus "_" and the
            // value name, so ConnectionMode.Direct looks up "connectionMode_Direct"; a missing
            // resource is cached as "localization error:Direct".
            var localizationKey = char.ToLower(enumName[0]) + enumName[1..];
            var enumValue = value.ToString();
            var key = localizationKey + "_" + enumValue;
            var displayName = Localization.ResourceManager.GetString(key, Localization.Culture);
            if (displayName == null)
            {
                displayName = "localization error:" + value;
            }
            displayNameCache.Add(fullIndex, displayName);
            return displayName;
        }
        /// <summary>
        /// Pairs each defined value with its display name; a non-enum type throws, and DisplayName
        /// runs only as the result is enumerated.
        /// </summary>
        public static IEnumerable<Tuple<object, string>> GetAllValuesAndDisplayNames(Type t)
        {
            if (!t.IsEnum)
            {
                throw new ArgumentException("Internal error: t must be an enum.");
            }
            return Enum.GetValues(t).Cast<Enum>().Select(e => new Tuple<object, string>(e, e.DisplayName()));
        }
    }
}
