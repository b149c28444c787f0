/*
 * Wraps an AES Symmetric instance to turn strings into Base64 ciphertext and back, and to derive a
 * time string plus a Base64 value from a Windows account's security identifier. Both string
 * methods prepare the key the same way, PBRight then PBFill to sym.KeySizeBytes, which decryption
 * needs in order to match encryption. The two-argument overloads pass Data.DefaultEncoding, so an
 * encrypt and a decrypt call must agree on encoding.
 */
using System;
using ISTaltatia.Loader.CommunicationCore.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Taltatia.RemoteAccess.App.Utils
{
    public static class TaltatiaCrypt
    {
        public static string EncryptStringToBase64(string sourceString, string key)
        {
            return EncryptStringToBase64(sourceString, key, Data.DefaultEncoding);
        }

        public static string EncryptStringToBase64(string sourceString, string key, Encoding encoding)
        {
            // Null or empty input is returned unchanged, with no ciphertext produced.
            if (string.IsNullOrEmpty(sourceString))
            {
                return sourceString;
            }

            // A null or empty key is replaced by "0", so key preparation has text to work on.
            if (string.IsNullOrEmpty(key))
            {
                key = "0";
            }

            Symmetric sym = new Symmetric(Symmetric.Provider.AES, true);
            var de = new Data() { Encoding = encoding, Text = sourceString };
            key = key.PBRight(sym.KeySizeBytes);
            key = key.PBFill(sym.KeySizeBytes);
            var dk = new Data() { Encoding = encoding, Text = key };

            return sym.Encrypt(de, dk).Base64;
        }

        public static string DecryptStringFromBase64(string encryptedSource, string key)
        {
            return DecryptStringFromBase64(encryptedSource, key, Data.DefaultEncoding);
        }

        public static string DecryptStringFromBase64(string encryptedSource, string key, Encoding encoding)
        {
            if (string.IsNullOrEmpty(encryptedSource))
            {
                return encryptedSource;
            }

            if (string.IsNullOrEmpty(key))
            {
                key = "0";
            }

            Symmetric sym = new Symmetric(Symmetric.Provider.AES, true);
            // Same steps, in the same order, as in EncryptStringToBase64.
            key = key.PBRight(sym.KeySizeBytes);
            key = key.PBFill(sym.KeySizeBytes);
            var dk = new Data() { Encoding = encoding, Text = key };
            // The ciphertext is loaded as Base64, and the encoding is set on the result afterwards
            // so that Text decodes the plaintext with it.
            var de = new Data() { Base64 = encryptedSource };

            var res = sym.Decrypt(de, dk);
            res.Encoding=encoding;

            return res.Text;
        }

        public static void GetIdentityInfo(WindowsIdentity identity, out string dtsql, out string pwd)
        {
            // The buffer is sized to the SID's binary length before the SID is copied into it.
            byte[] b = new byte[identity.User.BinaryLength];
            identity.User.GetBinaryForm(b, 0);

            Symmetric sym = new Symmetric(Symmetric.Provider.AES, true);
            var dk = new Data(b);

            // Local time in 24-hour form, for example 14:05:09.
            dtsql = DateTime.Now.ToString("HH:mm:ss");
            byte[] datesql = Encoding.UTF8.GetBytes(dtsql);
            var dat = new Data { Bytes = datesql };
            // The SID bytes go in the first argument and the UTF-8 time bytes in the second, the
            // position the string methods use for the key.
            var encDd = sym.Encrypt(dk, dat);

            pwd = encDd.ToBase64();
        }
    }
}
