/*
 * Connection targets with explicit values; no member uses 60 through 80, and OST is 90.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum Target
    {
        APP = 10,
        SQL = 20,
        Agent = 30,
        Terminal = 40,
        Desktop = 50,
        OST = 90
    }
}
