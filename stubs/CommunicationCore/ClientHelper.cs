// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Net.Sockets;

namespace ISTaltatia.Loader.CommunicationCore;

/// <summary>
/// Directive helpers, in the format of the App's StringExtensions.ToDirective/GetDirective, and a
/// TCP reachability check.
/// </summary>
public static class ClientHelper
{
    /// <summary>
    /// Reads "#DIR=value;" (value up to the next ';' or the end) or "#DIR_BEGIN;value#DIR_END;".
    /// The form found first wins; a begin tag without end tag is ignored. "" when absent.
    /// </summary>
    public static string GetDirective(string data, string directive, StringComparison comparison)
    {
        if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(directive))
        {
            return "";
        }
        string begin = "#" + directive + "_BEGIN;";
        int simple = data.IndexOf("#" + directive + "=", comparison);
        int block = data.IndexOf(begin, comparison);
        int blockEnd = block < 0 ? -1 : data.IndexOf("#" + directive + "_END;", block + begin.Length, comparison);
        if (blockEnd >= 0 && (simple < 0 || block < simple))
        {
            return data.Substring(block + begin.Length, blockEnd - block - begin.Length);
        }
        if (simple < 0)
        {
            return "";
        }
        int from = simple + directive.Length + 2;
        int stop = data.IndexOf(';', from);
        return data.Substring(from, (stop < 0 ? data.Length : stop) - from);
    }

    /// <summary>
    /// "#DIR=value;", or "#DIR_BEGIN;value#DIR_END;" when the value holds ';'; null counts as "".
    /// </summary>
    public static string ToDirective(string value, string directive)
    {
        value ??= "";
        return value.Contains(';')
            ? "#" + directive + "_BEGIN;" + value + "#" + directive + "_END;"
            : "#" + directive + "=" + value + ";";
    }

    /// <summary>
    /// Opens a TCP connection and closes it. Throws TimeoutException when the host does not accept
    /// within timeoutMs, SocketException when it refuses or cannot be resolved.
    /// </summary>
    public static void ServerIsTcpPingable(string host, int port, int timeoutMs)
    {
        using TcpClient client = Connect(host, port, timeoutMs);
    }

    // Connects within timeoutMs (0 or less: no limit); throws on failure.
    internal static TcpClient Connect(string host, int port, int timeoutMs)
    {
        var client = new TcpClient();
        using var cts = timeoutMs > 0 ? new CancellationTokenSource(timeoutMs) : new CancellationTokenSource();
        try
        {
            client.ConnectAsync(host, port, cts.Token).AsTask().GetAwaiter().GetResult();
            return client;
        }
        catch (Exception ex)
        {
            client.Dispose();
            if (ex is OperationCanceledException)
            {
                throw new TimeoutException($"Connecting to {host}:{port} timed out after {timeoutMs} ms");
            }
            throw;
        }
    }
}
