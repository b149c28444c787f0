/*
 * Provides string helpers that use one-based positions and clamp their ranges, a hand-written
 * parser that turns many date and time shapes into DateTime, a character-mask replacer, and a
 * reader and writer for "#NAME=value;" directives embedded in text. PBPos, PBMid, PBLeft and
 * PBRight return 0 or "" instead of throwing, and TextBeforeText, TextAfterText, PBFill,
 * AttributeData-style callers and ToDateTime are built on them. ToDateTime tries matchTime,
 * matchDate and matchDateTime in turn, each returning null on success or a short code for where
 * matching stopped, then digit-only forms, then DateTime.TryParse. GetDirective picks an ordinal
 * scanner or an IndexOf-based search by the comparison asked for, and both read what ToDirective
 * writes.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace Taltatia.RemoteAccess.App.Utils;

/// <summary>
/// Stateless extension methods: each works only on its arguments, so the two tag constants are the
/// only shared data.
/// </summary>
internal static class StringExtensions
{
    /// <summary>
    /// Suffixes for the wrapped directive form: ToDirective writes "#DIR_BEGIN;value#DIR_END;", and
    /// both directive readers look for these exact texts, so changing either changes what text they
    /// accept.
    /// </summary>
    private const string dirBegin = "_BEGIN;";
    private const string dirEnd = "_END;";

    /// <summary>
    /// Similar to PowerBuilder's Pos() function, except zero based offset to ANSI-compliant .NET/C# standard
    /// </summary>
    /// <param name="str"></param>
    /// <param name="what"></param>
    /// <param name="comparisonType"></param>
    /// <returns></returns>
    public static int PBPos(this string str, string what, StringComparison comparisonType)
    {
        // Returns a one-based position: a match at the first character gives 1, and IndexOf's -1
        // for "not found" becomes 0, so callers test the result with > 0 or <= 0. For example
        // "key=value" searched for "=" gives 4.
        try
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0; // in case of null or empty returns zero
            }

            if (string.IsNullOrEmpty(what))
            {
                return 0; // in case of null or empty returns zero
            }

            return str.IndexOf(what, comparisonType) + 1; // zero-base taken down
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            // Any other failure, such as an undefined comparisonType value, is reported as 0 like
            // a miss.
            return 0;
        }
    }

    /// <summary>
    /// Similar to PowerBuilder's Pos() function, except zero based offset to ANSI-compliant .NET/C# standard
    /// </summary>
    /// <param name="str"></param>
    /// <param name="what"></param>
    /// <returns></returns>
    public static int PBPos(this string str, string what)
    {
        // Ordinal comparison matches char codes exactly, independent of the current culture.
        return PBPos(str, what, StringComparison.Ordinal); // the default behavior
    }

    /// <summary>
    /// Similar to PowerBuilder's Mid() function, but without length. From position to the end of the string
    /// </summary>
    /// <param name="str"></param>
    /// <param name="from"></param>
    /// <returns></returns>
    public static string PBMid(this string str, int from)
    {
        // from is one-based; zero or below is treated as 1, so the whole string comes back. For
        // "value" with from 3 the result is Substring(2), "lue".
        try
        {
            if (from <= 0)
            {
                from = 1; // just as PB would do
            }

            if (from > str.Length)
            {
                return ""; // just as PB would do
            }

            return str.Substring(from - 1);
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            // A null str fails on str.Length and ends here as "".
            return "";
        }
    }

    /// <summary>
    /// Similar to PowerBuilder's Mid() function
    /// </summary>
    /// <param name="str"></param>
    /// <param name="from"></param>
    /// <param name="len"></param>
    /// <returns></returns>
    public static string PBMid(this string str, int from, int len)
    {
        // Clamps both ends instead of throwing. Tracing "abcdef" with from 4 and len 10: strLen is
        // 6, len is cut to 6 - 4 + 1 = 3, and Substring(3, 3) gives "def".
        try
        {
            if (from <= 0)
            {
                from = 1; // just as PB would do
            }

            var strLen = str.Length;

            if (from > strLen)
            {
                return ""; // just as PB would do
            }

            // The + 1 is needed because from is one-based: from 1 on a 6-character string leaves
            // all 6 characters.
            if (len > strLen - from + 1)
            {
                len = strLen - from + 1; // just as PB would do
            }

            // Catches a negative len passed in, as well as a len the clamp above reduced to zero.
            if (len <= 0)
            {
                return ""; // just as PB would do
            }

            return str.Substring(from - 1, len);
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Similar to PowerBuilder's Left() function
    /// </summary>
    /// <param name="str"></param>
    /// <param name="len"></param>
    /// <returns></returns>
    public static string PBLeft(this string str, int len)
    {
        // Takes at most len characters from the start: a len larger than the string returns the
        // whole string, and zero or negative returns "".
        try
        {
            var strLen = str.Length;

            if (len > strLen)
            {
                len = strLen; // just as PB would do
            }

            if (len <= 0)
            {
                return ""; // just as PB would do
            }

            return str.Substring(0, len);
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Similar to PowerBuilder's Right() function
    /// </summary>
    /// <param name="str"></param>
    /// <param name="len"></param>
    /// <returns></returns>
    public static string PBRight(this string str, int len)
    {
        // Example: "abcdef" with len 2 starts at 6 - 2 = 4 and returns "ef"; clamping len to
        // strLen keeps that start index at 0 or more.
        try
        {
            var strLen = str.Length;

            if (len > strLen)
            {
                len = strLen; // just as PB would do
            }

            if (len <= 0)
            {
                return ""; // just as PB would do
            }

            return str.Substring(strLen - len, len);
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Repeats str until the result is exactly cnt characters, cutting the last copy short. Null or
    /// empty str is returned as it came, since there is nothing to repeat.
    /// </summary>
    public static string PBFill(this string str, int cnt)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }

        if (cnt <= 0)
        {
            return "";
        }

        var sb = new StringBuilder(cnt);

        var len = str.Length;

        // i is the length the builder will have after the next append, so a whole copy is added
        // only while it still fits in cnt. Tracing "ab" with cnt 5: copies are appended at i = 2
        // and 4, i reaches 6 and stops, leaving "abab".
        var i = len;
        while (i <= cnt)
        {
            sb.Append(str);
            i += len;
        }

        // The remainder is taken from the start of str: for "ab" and cnt 5, one more "a" gives
        // "ababa".
        if (sb.Length < cnt)
        {
            sb.Append(str.PBLeft(cnt - sb.Length));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns the text before the first occurrence of before, or "" when it is missing. For
    /// "key=value" and "=" the position is 4 and PBMid(1, 3) gives "key"; a match at the very start
    /// gives length 0 and so also "".
    /// </summary>
    public static string TextBeforeText(this string str, string before, StringComparison comparisonType = StringComparison.Ordinal)
    {
        var pos = str.PBPos(before, comparisonType);
        if (pos <= 0)
        {
            return ""; // not found, just like PowerBuilder would return
        }

        return str.PBMid(1, pos - 1); // contrary to PowerBuilder, zero-based of pos, thus pos-1
    }

    /// <summary>
    /// Same as the overload above, except that a missing separator returns defa, so callers can
    /// tell "not found" apart from "found at the start", which still gives "".
    /// </summary>
    public static string TextBeforeText(this string str, string before, string defa, StringComparison comparisonType = StringComparison.Ordinal)
    {
        var pos = str.PBPos(before, comparisonType);
        if (pos <= 0)
        {
            return defa; // not found, just like PowerBuilder would return
        }

        return str.PBMid(1, pos - 1); // contrary to PowerBuilder, zero-based of pos, thus pos-1
    }

    /// <summary>
    /// Always uses ordinal matching. For "key=value" and "=", pos is 4 and PBMid(4 + 1) gives
    /// "value"; a missing separator and one at the very end both give "".
    /// </summary>
    public static string TextAfterText(this string str, string after)
    {
        var pos = str.PBPos(after);
        if (pos <= 0)
        {
            return "";
        }

        return str.PBMid(pos + after.Length);
    }

    /// <summary>
    /// int.TryParse uses the current culture and accepts surrounding white space and a leading
    /// sign; text out of int range or with other characters becomes 0, the same as empty input.
    /// </summary>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int PBToInt(this string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return 0; // same as PowerBuilder
        }

        return int.TryParse(str, out var i) ? i : 0;
    }

    /// <summary>
    /// Accepts true/on/yes/1 and false/off/no/0 in any letter case; anything else, including "" or
    /// text with surrounding spaces, returns defa.
    /// </summary>
    public static bool TryParseBool(this string s, bool defa = false)
    {
        if (s == null)
        {
            return defa;
        }

        if (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase) || s.Equals("1", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (s.Equals("false", StringComparison.OrdinalIgnoreCase) || s.Equals("off", StringComparison.OrdinalIgnoreCase) || s.Equals("no", StringComparison.OrdinalIgnoreCase) || s.Equals("0", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return defa;
    }

    /// <summary>
    /// Matches a four-digit year, a separator, a month of one or two digits, a separator and a day
    /// of one or two digits, with '/', '\', '-' or '.' as separators and nothing after the day. On
    /// success it returns null and sets dateTime; otherwise it returns a short code for where
    /// matching stopped and leaves dateTime at DateTimeExtensions.EmptyDate.
    /// </summary>
    private static string matchDate(string text, out DateTime dateTime)
    {
        dateTime = DateTimeExtensions.EmptyDate;

        if (string.IsNullOrEmpty(text))
        {
            return "empty";
        }

        var len = text.Length;
        // 8 is the shortest shape, single-digit month and day (4 + 1 + 1 + 1 + 1), and 10 the
        // longest, with two digits each.
        if (len < 8 || len > 10)
        {
            return "len"; // impossible
        }

        var pos = 0;
        // The year loop reads one character ahead: each pass checks ch and then fetches the next,
        // so after four digits ch already holds the separator and pos points past it.
        var ch = text[pos++];

        // 1) date came first
        // yyyy[/\.-]m[m][/\.-]d[d]
        var year = 0;
        for (var i = 0; i < 4; i++)
        {
            year *= 10;
            if (ch < '0' || ch > '9')
            {
                return "y4";
            }

            year += ch - '0';

            ch = text[pos++];
            // The text may not end right after the year, since a month and a day still have to
            // follow.
            if (pos == len)
            {
                return "y+";
            }
        }

        switch (ch)
        {
            case '/':
            case '\\':
            case '-':
            case '.':
                break;
            default:
                return "yyyy/";
        }

        if (pos == len)
        {
            return "yyyy+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "mo1";
        }

        var month = ch - '0';
        if (pos == len)
        {
            return "mo1+";
        }

        // The second month digit is optional; when this character is not a digit it is already the
        // separator and is checked below without another read. Digits '1' and '2' give 1 * 10 + 2
        // = 12.
        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            month = (month * 10) + ch - '0';
            if (pos == len)
            {
                return "mo2+";
            }

            ch = text[pos++];
        }

        // Months 0 and 13 to 99 are rejected here, but days are not checked against the month, so
        // day 31 in a 30-day month reaches the DateTime constructor, which throws; ToDateTime
        // catches that.
        if (month == 0)
        {
            return "mo0";
        }

        if (month > 12)
        {
            return "hh23";
        }

        switch (ch)
        {
            case '/':
            case '\\':
            case '-':
            case '.':
                break;
            default:
                return "mo/";
        }

        if (pos == len)
        {
            return "mo+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "d1";
        }

        var day = ch - '0';
        // The day is the last field, so its second digit is only peeked at and consumed when
        // present, rather than requiring a character after it as the month does.
        if (pos != len)
        {
            ch = text[pos];
            if (ch >= '0' && ch <= '9')
            {
                day = (day * 10) + ch - '0';
                pos++;
            }

            if (day > 31)
            {
                return "dd31";
            }
        }

        if (day == 0)
        {
            return "dd0"; // check after all cases DD are handled
        }

        // Anything left after the day, such as a time part, rejects the text here, which leaves
        // full timestamps to matchDateTime.
        if (pos != len)
        {
            return "ddx";
        }

        dateTime = new DateTime(year, month, day);

        return null; // success
    }

    /// <summary>
    /// Matches h[h]:m[m]:s[s] with an optional fraction after ':' or '.', returning null on success
    /// or a stop code otherwise; the result carries the time on the day of
    /// DateTimeExtensions.EmptyDate.
    /// </summary>
    private static string matchTime(string text, out DateTime dateTime)
    {
        dateTime = DateTimeExtensions.EmptyDate;

        if (string.IsNullOrEmpty(text))
        {
            return "empty";
        }

        var len = text.Length;
        // 5 is "h:m:s" and 15 is "hh:mm:ss" plus a separator and six fraction digits.
        if (len < 5 || len > 15)
        {
            return "len"; // impossible
        }

        var pos = 0;

        var ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "h1";
        }

        var hour = ch - '0';
        if (pos == len)
        {
            return "h1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            hour = (hour * 10) + ch - '0';
            if (pos == len)
            {
                return "h2+";
            }

            ch = text[pos++];
        }

        if (hour > 23)
        {
            return "hh23";
        }

        // A date text fails here, because its third character is a digit where this expects ':'
        // after at most two hour digits.
        if (ch != ':')
        {
            return "hh:";
        }

        if (pos == len)
        {
            return "hh+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "m1";
        }

        var minute = ch - '0';
        if (pos == len)
        {
            return "m1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            minute = (minute * 10) + ch - '0';
            if (pos == len)
            {
                return "m2+";
            }

            ch = text[pos++];
        }

        if (minute > 59)
        {
            return "mm59";
        }

        if (ch != ':')
        {
            return "mm:";
        }

        if (pos == len)
        {
            return "mm+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "s1";
        }

        var second = ch - '0';
        // Seconds are handled like the day in matchDate: the second digit is consumed only if
        // present, and the text may end right after the seconds.
        if (pos != len)
        {
            ch = text[pos];
            if (ch >= '0' && ch <= '9')
            {
                second = (second * 10) + ch - '0';
                pos++;
            }

            if (second > 59)
            {
                return "ss59";
            }
        }

        var milliseconds = 0;

        if (pos != len)
        {
            ch = text[pos++];
            if (ch != ':' && ch != '.')
            {
                return "ss.";
            }

            // The first three fraction digits become milliseconds, and missing digits count as
            // zeros because the multiply by 10 runs even after the text has ended: ".5" goes 5,
            // 50, 500 ms, while ".123" gives 123.
            for (var i = 0; i < 3; i++) // three milliseconds
            {
                milliseconds *= 10;

                if (pos != len)
                {
                    ch = text[pos++];
                    if (ch < '0' || ch > '9')
                    {
                        return "f1";
                    }

                    milliseconds += ch - '0';
                }
            }

            // Fraction digits four to six must be digits but are dropped, so finer precision is
            // accepted and truncated; a seventh character gives "f6".
            for (var i = 3; i < 6; i++) // other digits of fraction, casually
            {
                if (pos != len)
                {
                    ch = text[pos++];
                    if (ch < '0' || ch > '9')
                    {
                        return "f4";
                    }
                }
            }

            if (pos != len)
            {
                return "f6";
            }
        }

        // The date part comes from DateTimeExtensions.EmptyDate, so a bare time lands on that day.
        var year = DateTimeExtensions.EmptyDate.Year;
        var month = DateTimeExtensions.EmptyDate.Month;
        var day = DateTimeExtensions.EmptyDate.Day;

        dateTime = new DateTime(year, month, day, hour, minute, second, milliseconds);

        return null; // success
    }

    /// <summary>
    /// Combines the matchDate and matchTime rules: a date, exactly one space, then a time with
    /// optional fraction. The length bounds 14 and 26 are the shortest "yyyy-m-d h:m:s" and the
    /// longest "yyyy-mm-dd hh:mm:ss.ffffff".
    /// </summary>
    private static string matchDateTime(string text, out DateTime dateTime)
    {
        dateTime = DateTimeExtensions.EmptyDate;

        if (string.IsNullOrEmpty(text))
        {
            return "empty";
        }

        var len = text.Length;
        if (len < 14 || len > 26)
        {
            return "len"; // impossible
        }

        var pos = 0;
        var ch = text[pos++];

        var year = 0;
        for (var i = 0; i < 4; i++)
        {
            year *= 10;
            if (ch < '0' || ch > '9')
            {
                return "y4";
            }

            year += ch - '0';

            ch = text[pos++];
            if (pos == len)
            {
                return "y+";
            }
        }

        switch (ch)
        {
            case '/':
            case '\\':
            case '-':
            case '.':
                break;
            default:
                return "yyyy/";
        }

        if (pos == len)
        {
            return "yyyy+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "mo1";
        }

        var month = ch - '0';
        if (pos == len)
        {
            return "mo1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            month = (month * 10) + ch - '0';
            if (pos == len)
            {
                return "mo2+";
            }

            ch = text[pos++];
        }

        if (month == 0)
        {
            return "mo0";
        }

        if (month > 12)
        {
            return "hh23";
        }

        switch (ch)
        {
            case '/':
            case '\\':
            case '-':
            case '.':
                break;
            default:
                return "mo/";
        }

        if (pos == len)
        {
            return "mo+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "d1";
        }

        var day = ch - '0';
        // Unlike in matchDate, more text follows the day, so the day reads one character ahead
        // like the month and requires a character after it.
        if (pos == len)
        {
            return "d1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            day = (day * 10) + ch - '0';
            if (pos == len)
            {
                return "d2+";
            }

            ch = text[pos++];
        }

        if (day > 31)
        {
            return "dd31";
        }

        if (day == 0)
        {
            return "dd0"; // check after all cases DD are handled
        }

        // Only a single space separates date and time; a 'T' or any other separator is rejected,
        // leaving such text to the later steps of ToDateTime.
        if (ch != ' ')
        {
            return "d t";
        }

        if (pos == len)
        {
            return "dt+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "h1";
        }

        var hour = ch - '0';
        if (pos == len)
        {
            return "h1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            hour = (hour * 10) + ch - '0';
            if (pos == len)
            {
                return "h2+";
            }

            ch = text[pos++];
        }

        if (hour > 23)
        {
            return "hh23";
        }

        if (ch != ':')
        {
            return "hh:";
        }

        if (pos == len)
        {
            return "hh+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "m1";
        }

        var minute = ch - '0';
        if (pos == len)
        {
            return "m1+";
        }

        ch = text[pos++];
        if (ch >= '0' && ch <= '9')
        {
            minute = (minute * 10) + ch - '0';
            if (pos == len)
            {
                return "m2+";
            }

            ch = text[pos++];
        }

        if (minute > 59)
        {
            return "mm59";
        }

        if (ch != ':')
        {
            return "mm:";
        }

        if (pos == len)
        {
            return "mm+";
        }

        ch = text[pos++];
        if (ch < '0' || ch > '9')
        {
            return "s1";
        }

        var second = ch - '0';
        if (pos != len)
        {
            ch = text[pos];
            if (ch >= '0' && ch <= '9')
            {
                second = (second * 10) + ch - '0';
                pos++;
            }

            if (second > 59)
            {
                return "ss59";
            }
        }

        var milliseconds = 0;

        if (pos != len)
        {
            ch = text[pos++];
            if (ch != ':' && ch != '.')
            {
                return "ss.";
            }

            for (var i = 0; i < 3; i++) // three milliseconds
            {
                milliseconds *= 10;

                if (pos != len)
                {
                    ch = text[pos++];
                    if (ch < '0' || ch > '9')
                    {
                        return "f1";
                    }

                    milliseconds += ch - '0';
                }
            }

            for (var i = 3; i < 6; i++) // other digits of fraction, casually
            {
                if (pos != len)
                {
                    ch = text[pos++];
                    if (ch < '0' || ch > '9')
                    {
                        return "f4";
                    }
                }
            }

            if (pos != len)
            {
                return "f6";
            }
        }

        dateTime = new DateTime(year, month, day, hour, minute, second, milliseconds);

        return null; // success
    }

    /// <summary>
    /// Tries the strict shapes first, then digit-only shapes, then DateTime.TryParse, and returns
    /// DateTimeExtensions.EmptyDate when nothing fits, so callers compare against EmptyDate instead
    /// of catching exceptions. Null and empty input give EmptyDate at once.
    /// </summary>
    public static DateTime ToDateTime(this string text)
    {
        // parse a lot of possibilities into timestamp

        if (string.IsNullOrEmpty(text))
        {
            return DateTimeExtensions.EmptyDate;
        }

        try
        {
            // The match helpers return null only on success and all their failure codes are
            // non-empty, so IsNullOrEmpty is the success test. At most one helper can accept a
            // given text: a time needs ':' as its second or third character, where dates have
            // digits, and a date must end after the day where a date-time needs a space.
            if (string.IsNullOrEmpty(matchTime(text, out var time)))
            {
                return time;
            }

            if (string.IsNullOrEmpty(matchDate(text, out var date)))
            {
                return date;
            }

            if (string.IsNullOrEmpty(matchDateTime(text, out var dateTime)))
            {
                return dateTime;
            }
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            // not a valid date or time, try the other formats
        }

        // An exception from a DateTime constructor above, such as day 30 in month 2, ends the
        // first block without trying the remaining helpers; the steps below still run.
        try
        {
            // Removing every non-digit leaves the length unchanged only when the text is all
            // digits.
            if (ReplaceChars(text, "not [0-9]", "").Length == text.Length) // digits only
            {
                // Eight digits are split by one-based position: characters 1–4 year, 5–6 month,
                // 7–8 day.
                if (text.Length == 8) // un-separated yyyymmdd
                {
                    var year = text.PBLeft(4).PBToInt();
                    var month = text.PBMid(5, 2).PBToInt();
                    var day = text.PBMid(7, 2).PBToInt();

                    // These ranges check neither the days of each month nor year 0, so the
                    // constructor can still throw; that is caught below and the text falls through
                    // to DateTime.TryParse.
                    if (month >= 1 && month <= 12 && day >= 1 && day <= 31)
                    {
                        return new DateTime(year, month, day);
                    }
                }
                else if (text.Length == 6) // un-separated hhmmss
                {
                    var year = DateTimeExtensions.EmptyDate.Year;
                    var month = DateTimeExtensions.EmptyDate.Month;
                    var day = DateTimeExtensions.EmptyDate.Day;

                    // Six digits read as hours, minutes and seconds at positions 1, 3 and 5, on
                    // the day of DateTimeExtensions.EmptyDate like matchTime's results.
                    var hour = text.PBLeft(2).PBToInt();
                    var minute = text.PBMid(3, 2).PBToInt();
                    var second = text.PBMid(5, 2).PBToInt();

                    if (hour < 24 && minute < 60 && second < 60)
                    {
                        return new DateTime(year, month, day, hour, minute, second);
                    }
                }
                else if (text.Length == 14) // un-separated yyyymmddhhmmss
                {
                    // Fourteen digits are the eight-digit date followed by the six-digit time at
                    // positions 9, 11 and 13.
                    var year = text.PBLeft(4).PBToInt();

                    var month = text.PBMid(5, 2).PBToInt();
                    var day = text.PBMid(7, 2).PBToInt();

                    var hour = text.PBMid(9, 2).PBToInt();
                    var minute = text.PBMid(11, 2).PBToInt();
                    var second = text.PBMid(13, 2).PBToInt();

                    if (month >= 1 && month <= 12 && day >= 1 && day <= 31 && hour < 24 && minute < 60 && second < 60)
                    {
                        return new DateTime(year, month, day, hour, minute, second);
                    }
                }
            }
        }
        catch (ThreadAbortException)
        {
            throw; // shut down by OS
        }
        catch
        {
            // not a valid un-separated timestamp, fall back to the system parser
        }

        // Text the earlier steps could not read goes to DateTime.TryParse, which follows the
        // current culture's formats, so the same text can give different results on differently
        // configured machines.
        if (DateTime.TryParse(text, out var dt))
        {
            return dt;
        }

        return DateTimeExtensions.EmptyDate; // default
    }

    /// <summary>
    /// Replace character mask in PowerBuilder style
    /// </summary>
    /// <param name="str"></param>
    /// <param name="charMask"></param>
    /// <param name="withChar"></param>
    /// <returns></returns>
    public static string ReplaceChars(this string str, string charMask, string withChar)
    {
        // A mask lists characters and ranges written as "[a-z]"; a leading "not " in any case
        // inverts it, so that characters outside the list are replaced. The mask is expanded into
        // a plain character list for the bool overload: "not [0-9]" becomes isNot true with the
        // list "0123456789".
        var isNot = charMask.StartsWith("not ", StringComparison.OrdinalIgnoreCase);

        if (isNot)
        {
            // Starting at one-based position 5 drops the four characters of "not ".
            charMask = charMask.PBMid(5);
        }

        var len = charMask.Length;
        var sb = new StringBuilder(len);

        for (int i = 0; i < len; i++)
        {
            var ch = charMask[i];
            // A range takes exactly five characters, '[', first, '-', last and ']', and the index
            // is moved past all of them below.
            if (ch == '[')
            {
                ch = charMask[++i];
                if (charMask[++i] != '-')
                {
                    return str; // syntax error, no change (..yes, i could throw an exception, but...)
                }

                var ch2 = charMask[++i];
                if (charMask[++i] != ']')
                {
                    return str; // syntax error, no change (..yes, i could throw an exception, but...)
                }

                // expand, more inefficient, but simplifies the next slow search for the chars by making the search array
                for (var c = ch; c <= ch2; c++)
                {
                    // Ranges are inclusive and follow char code order: [0-9] adds ten characters,
                    // and a reversed range like [9-0] adds none.
                    sb.Append(c);
                }
            }
            else
            {
                sb.Append(ch);
            }
        }

        charMask = sb.ToString();

        return str.ReplaceChars(isNot, charMask, withChar);
    }

    /// <summary>
    /// this one looks for filter mask, if the mask says "not" - then replaces anything what it is not in this mask
    /// </summary>
    /// <param name="str"></param>
    /// <param name="isNot"></param>
    /// <param name="charMask"></param>
    /// <param name="withChar"></param>
    /// <returns></returns>
    public static string ReplaceChars(this string str, bool isNot, string charMask, string withChar)
    {
        // Each character is kept when its presence in charMask equals isNot, and otherwise swapped
        // for withChar, a whole string that may be empty to delete. With isNot false the listed
        // characters are replaced; with isNot true the unlisted ones are. Tracing "a1b2" with
        // isNot true, the digit list and "" gives "12".
        var len = str.Length;
        var sb = new StringBuilder(len);

        for (int i = 0; i < len; i++)
        {
            var ch = str[i];
            // Contains is a linear search of the mask, so each character costs up to the mask's
            // length.
            var contains = charMask.Contains(ch);

            if (contains == isNot)
            {
                sb.Append(ch); // the character is not in the mask, so keep it
            }
            else
            {
                sb.Append(withChar); // nope, it is in the mask, thus replace it
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes "#DIR=value;", which the readers cut at the first ';'. A value holding ';' is
    /// therefore wrapped in begin and end tags instead: dir "X" with "a;b" gives
    /// "#X_BEGIN;a;b#X_END;". A null value is written as empty.
    /// </summary>
    public static string ToDirective(this string str, string dir)
    {
        if (str == null)
        {
            str = "";
        }

        if (ContainsChar(str, ';'))
        {
            return $"#{dir}{dirBegin}{str}#{dir}{dirEnd}";
        }

        return $"#{dir}={str};"; // #DIRECTIVE=VALUE;
    }

    /// <summary>
    /// Ordinal char search; null and empty strings contain nothing.
    /// </summary>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool ContainsChar(this string str, char ch)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }

#pragma warning disable CA1307
        return str.IndexOf(ch) >= 0;
#pragma warning restore CA1307
    }

    /// <summary>
    /// Ordinal comparison uses the hand-written scanner; any other comparison, such as
    /// OrdinalIgnoreCase, goes through the IndexOf-based search. Both return "" when the directive
    /// is absent.
    /// </summary>
    public static string GetDirective(this string str, string dir, StringComparison comparisonType = StringComparison.Ordinal)
    {
        if (comparisonType != StringComparison.Ordinal)
        {
            return getDirectiveSlow(str, dir, comparisonType);
        }

        // default - fast algorithm (implies StringComparison.Ordinal)
        return getDirectiveFast(str, dir);
    }

    /// <summary>
    /// Works in one-based positions, IndexOf + 1, so 0 means missing. It finds the first "#DIR="
    /// and the first "#DIR_BEGIN;" that has a later "#DIR_END;", and reads whichever starts first.
    /// Tracing "#X=ab;" for "X": pos is 1, from is 1 + 1 + 1 + 1 = 4, the ';' at index 5 gives pose
    /// 6, and Substring(3, 2) returns "ab".
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static string getDirectiveSlow(this string str, string dir, StringComparison comparisonType = StringComparison.Ordinal)
    {
        // no validation for function args

        if (string.IsNullOrEmpty(str))
        {
            return "";
        }

        int from;

        var pos = str.IndexOf("#" + dir + "=", comparisonType) + 1;
        var posb = str.IndexOf("#" + dir + dirBegin, comparisonType) + 1;
        var pose = 0;

        // The end tag is searched for only after the begin tag.
        if (posb != 0)
        {
            pose = str.IndexOf("#" + dir + dirEnd, posb, comparisonType) + 1;
            if (pose == 0)
            {
                posb = 0; // it has begin but not end, so it does not count!
            }
        }

        // When both forms are present, the wrapped one wins only if it starts earlier.
        if (posb <= pos && posb != 0)
        {
            pos = 0; // not the right one...
        }

        if (pos == 0)
        {
            if (posb != 0)
            {
                // Tracing "#X_BEGIN;a;b#X_END;": posb is 1, from is 1 + 1 + 1 + 7 = 10, the end
                // tag at index 12 gives pose 13, and Substring(9, 3) returns "a;b".
                from = posb + "#".Length + dir.Length + dirBegin.Length;
            }
            else
            {
                return "";
            }
        }
        else
        {
            from = pos + "#".Length + dir.Length + "=".Length;
            pose = str.IndexOf(";", pos + 1, comparisonType) + 1;
            // A simple value with no closing ';' runs to the end of the string.
            if (pose <= 0)
            {
                pose = str.Length + 1;
            }
        }

        // to return from..pose, to keep simple on bounds, return the containing chars, no more assumptions!
        return str.Substring(from - 1, pose - from);
    }

    /// <summary>
    /// Scans each '#' and compares the following characters with dir one by one, then expects '='
    /// for the simple form or "_BEGIN;" for the wrapped form. A name that only starts with dir,
    /// such as "#XY=" when looking for "X", fails at the character after the name and the scan
    /// moves on; the first match in either form, reading left to right, wins.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static string getDirectiveFast(string str, string dir)
    {
        // no validation for function args

        // pre-condition: str != null && dir != null

        if (string.IsNullOrEmpty(str))
        {
            return "";
        }

        if (string.IsNullOrEmpty(dir))
        {
            return "";
        }

        var pos = 0;
        var len = str.Length;
        var lenDir = dir.Length;

        while (pos < len)
        {
            // pos is left where the previous attempt stopped, past the '#' just tried, so the
            // search cannot find the same '#' again.
            pos = str.IndexOf('#', pos);
            if (pos < 0) // not found
            {
                return "";
            }

            var isFound = true;

            for (var i = 0; i < lenDir; i++)
            {
                pos++;
                // Text that ends inside a name holds no later directive, so the scan stops with
                // "".
                if (pos == len)
                {
                    return "";
                }

                if (dir[i] != str[pos])
                {
                    isFound = false;
                    break;
                }
            }

            // it is a directive separated by semicolon(;)

            if (isFound)
            {
                pos++;
                if (pos == len)
                {
                    return "";
                }

                if (str[pos] == '=')
                {
                    // "simple directive": the value ends with semicolon(;)

                    pos++;
                    // For "#A=1;#B=2;" and dir "B", the value starts after '=' at index 8 and ends
                    // at the ';' at index 9, giving "2".
                    var end = str.IndexOf(';', pos);
                    if (end < 0)
                    {
                        end = len;
                    }

                    return str.Substring(pos, end - pos);
                }
                else if (str[pos] == '_')
                {
                    // "complex directive": the value ends at the begin-end tags

                    var pos2 = pos;
                    isFound = true;
                    // j starts at 1 because str[pos] already matched the '_' of dirBegin; the rest
                    // must read "BEGIN;".
                    for (var j = 1; j < dirBegin.Length; j++)
                    {
                        pos2++;
                        if (pos2 == len)
                        {
                            isFound = false;
                            break;
                        }

                        if (dirBegin[j] != str[pos2])
                        {
                            isFound = false;
                            break;
                        }
                    }

                    if (isFound)
                    {
                        pos2++;
                        // The value starts right after "_BEGIN;" and may contain ';' and other '#'
                        // characters; only a '#' followed by dir and "_END;" ends it.
                        var start = pos2;

                        // great so far, now lets find the end tag
                        while (pos2 < len)
                        {
                            pos2 = str.IndexOf('#', pos2);
                            if (pos2 < 0)
                            {
                                break;
                            }

                            var p2 = pos2;
                            isFound = true;

                            for (var i = 0; i < lenDir; i++)
                            {
                                pos2++;
                                if (pos2 == len)
                                {
                                    isFound = false;
                                    break;
                                }

                                if (dir[i] != str[pos2])
                                {
                                    isFound = false;
                                    break;
                                }
                            }

                            if (isFound)
                            {
                                var e = pos2;
                                isFound = true;

                                // Here all of "_END;" is compared, from j = 0, because pos2 sits
                                // on the last character of the name.
                                for (var j = 0; j < dirEnd.Length; j++)
                                {
                                    e++;
                                    if (e == len)
                                    {
                                        isFound = false;
                                        break;
                                    }

                                    if (dirEnd[j] != str[e])
                                    {
                                        isFound = false;
                                        break;
                                    }
                                }

                                if (isFound)
                                {
                                    // p2 is the '#' of the end tag, so the value is everything
                                    // between the begin and end tags.
                                    return str.Substring(start, p2 - start);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reached when the scan runs off the end; a begin tag with no end tag does not stop the
        // scan, which goes on to later '#' characters.
        return "";
    }

    /// <summary>
    /// Looks only for the flag form "#DIR;", a name with no value; "#DIR=value;" and the wrapped
    /// form do not count.
    /// </summary>
    public static bool HasDirective(this string str, string dir, StringComparison comparisonType = StringComparison.Ordinal)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }

        return str.PBPos("#" + dir + ";", comparisonType) > 0;
    }
}
