// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Text;

namespace ISTaltatia.Loader.CommunicationCore.Cryptography;

/// <summary>
/// A byte buffer with text (through Encoding) and Base64 views. Null bytes are kept as empty.
/// </summary>
public class Data
{
    private byte[] bytes = Array.Empty<byte>();

    public Data()
    {
    }

    public Data(byte[] bytes)
    {
        Bytes = bytes;
    }

    public static Encoding DefaultEncoding { get; } = Encoding.UTF8;

    public Encoding Encoding { get; set; } = DefaultEncoding;

    public byte[] Bytes
    {
        get => bytes;
        set => bytes = value ?? Array.Empty<byte>();
    }

    public string Text
    {
        get => Encoding.GetString(bytes);
        set => bytes = Encoding.GetBytes(value ?? "");
    }

    public string Base64
    {
        get => Convert.ToBase64String(bytes);
        set => bytes = Convert.FromBase64String(value ?? "");
    }

    public string ToBase64() => Base64;
}
