// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using ISTaltatia.Loader.CommunicationCore.LoaderCore;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Client;

/// <summary>
/// Where a client connects to, and how many seconds connecting may take.
/// </summary>
public interface ITaltatiaEndpoint
{
    string Host { get; }

    int Port { get; }

    int TimeoutSeconds { get; }
}

public static class TaltatiaTcpClientManager
{
    public static ITaltatiaEndpoint GetEndpoint(ServerAddress address, int timeoutSeconds)
    {
        ArgumentNullException.ThrowIfNull(address);
        return new Endpoint(address.Host, address.Port, timeoutSeconds);
    }

    private sealed record Endpoint(string Host, int Port, int TimeoutSeconds) : ITaltatiaEndpoint;
}
