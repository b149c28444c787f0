// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
// The cipher follows the App's reader (SVClientService.GetSecurityIdentifier) so the two round-trip,
// whatever provider name is passed: DES-CBC, PKCS7 padding, 8-byte key, IV "%1Az=-@q".
using System.Security.Cryptography;
using System.Text;

namespace ISTaltatia.Loader.CommunicationCore.Cryptography;

/// <summary>
/// Key bytes are zero-padded or cut to KeySizeBytes. Without the default IV, an all-zero IV is used.
/// </summary>
public class Symmetric
{
    public enum Provider
    {
        AES,
    }

    private readonly byte[] iv;

    public Symmetric(Provider provider, bool useDefaultInitializationVector)
    {
        iv = useDefaultInitializationVector ? Encoding.ASCII.GetBytes("%1Az=-@q") : new byte[8];
    }

    public int KeySizeBytes => 8;

    public Data Encrypt(Data data, Data key)
    {
        using DES des = CreateCipher(key);
        return new Data(des.EncryptCbc(data.Bytes, iv, PaddingMode.PKCS7));
    }

    public Data Decrypt(Data data, Data key)
    {
        using DES des = CreateCipher(key);
        return new Data(des.DecryptCbc(data.Bytes, iv, PaddingMode.PKCS7));
    }

    private DES CreateCipher(Data key)
    {
        byte[] keyBytes = new byte[KeySizeBytes];
        byte[] source = key?.Bytes ?? Array.Empty<byte>();
        Array.Copy(source, keyBytes, Math.Min(source.Length, keyBytes.Length));
        DES des = DES.Create();
        des.Key = keyBytes;
        return des;
    }
}
