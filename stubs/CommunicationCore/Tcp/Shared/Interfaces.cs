// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
namespace ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

/// <summary>
/// A type that writes itself to and reads itself from a TaltatiaByteArray; null or an error text.
/// </summary>
public interface ITaltatiaByteArraySerializable
{
    string FromTaltatiaByteArray(TaltatiaByteArray byteData);

    string ToTaltatiaByteArray(TaltatiaByteArray byteData);
}

/// <summary>
/// Marker for remote service contracts.
/// </summary>
public interface ITaltatiaTcpContractBase
{
}
