// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
namespace ISTaltatia.Loader.CommunicationCore.LoaderCore;

public class ServerAddress
{
    public string Host { get; set; }

    public int Port { get; set; }

    public override string ToString() => Host + ":" + Port;
}
