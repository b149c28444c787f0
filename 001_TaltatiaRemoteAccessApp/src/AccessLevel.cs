/*
 * Enumerates access levels with explicit values from ten to fifty, in steps of ten.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum AccessLevel
    {
        All = 10,
        PreferedFor = 20,
        UnderLine = 30,
        OnlyFor = 40,
        AdminOnly = 50
    }
}
