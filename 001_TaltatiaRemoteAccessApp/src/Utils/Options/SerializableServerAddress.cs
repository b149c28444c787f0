/*
 * A host name and port pair with settable properties; the constructor assigns both.
 */
namespace Taltatia.RemoteAccess.App.Utils.Options
{
    public struct SerializableServerAddress
    {
        public string Host { get; set; }
        public int Port { get; set; }

        public SerializableServerAddress(string host, int port)
        {
            Host = host;
            Port = port;
        }
    }
}
