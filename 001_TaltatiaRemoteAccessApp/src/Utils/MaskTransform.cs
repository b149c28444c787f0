/*
 * Maps a date/time mask, ignoring case, to a .NET custom format string. Bracketed names such as
 * "[date]" and the usual day-month-year patterns map to fixed dd.MM.yyyy and HH:mm:ss forms. Any
 * other mask is returned with only 'Y' and 'D' lowercased.
 */
using System;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class MaskTransform
    {
        public static string TransformDateTimeMask(string originalMask)
        {
            // A null mask throws here; lowering makes "HH:MM" match "hh:mm", which still yields
            // the 24-hour "HH:mm".
            var mask = originalMask.ToLowerInvariant();
            // Longer month runs collapse to two-digit months, so "DD.MMMM.YYYY" becomes
            // "dd.mm.yyyy" and then "dd.MM.yyyy".
            mask = mask.Replace("mmmm", "mm");
            mask = mask.Replace("mmm", "mm");

            if (mask == "[date]") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "[general]") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "[shortdate]") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "[shortdate] [time]") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss");
            else if (mask == "[date] [time]") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss");
            else if (mask == "[datetime]") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss");
            else if (mask == "dd.mm.yyyy") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "dd.mmm.yyyy") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "dd.mmmm.yyyy") return NormalizeDateTimeMask("dd.MM.yyyy");
            else if (mask == "dd.mm.yyyy hh:mm") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm");
            else if (mask == "dd.mm.yyyy hh:mm:ss") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss");
            else if (mask == "dd.mm.yyyy hh:mm:ss.fff") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss.fff");
            else if (mask == "hh:mm") return NormalizeDateTimeMask("HH:mm");
            else if (mask == "hh:mm:ss") return NormalizeDateTimeMask("HH:mm:ss");
            else if (mask == "hh:mm:ss.fff") return NormalizeDateTimeMask("HH:mm:ss.fff");
            else if (mask == "") return NormalizeDateTimeMask("dd.MM.yyyy HH:mm:ss");

            // The fixed results are already lowercase in y and d, so this changes only the
            // fallback mask.
            static string NormalizeDateTimeMask(string result)
            {
                result = result.Replace("Y", "y");
                result = result.Replace("D", "d");
                return result;
            }

            // The fallback uses the original mask, keeping the case of other letters: "YYYY-MM-DD"
            // becomes "yyyy-MM-dd".
            return NormalizeDateTimeMask(originalMask);
        }
    }
}
