// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Diagnostics;
using System.Globalization;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

/// <summary>
/// Error text chaining and logging through System.Diagnostics.Trace.
/// </summary>
public static class TaltatiaTcpShared
{
    /// <summary>
    /// Returns msg + "\r\n--\r\n" + err, and logs it as an error.
    /// </summary>
    public static string FailExt(string err, string msg)
    {
        string text = msg + "\r\n--\r\n" + err;
        Trace.TraceError(text);
        return text;
    }

    public static void Fail(string format, Exception ex) => Trace.TraceError(Format(format, ex));

    public static void Info(string format, params object[] args) => Trace.TraceInformation(Format(format, args));

    // Never throws: text without arguments is used as it is, a broken format gets them appended.
    private static string Format(string format, params object[] args)
    {
        if (format == null || args == null || args.Length == 0)
        {
            return format ?? "";
        }
        try
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
        catch (FormatException)
        {
            return format + " " + string.Join(", ", args);
        }
    }
}
