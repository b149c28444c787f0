/*
 * Obscures a server address with TripleDES and encrypts or decrypts SecureString passwords with an
 * embedded RSA key pair, using a hybrid scheme when the payload is too long for RSA alone.
 * EncryptPassword prefixes a salt built from firmId. If the result fits within the modulus length
 * minus 11 bytes, it RSA-encrypts it directly. Otherwise it RSA-encrypts a random TripleDES key
 * and appends the TripleDES ciphertext of the payload. DecryptPassword splits the data at the
 * modulus length, undoes the byte reversal, decrypts, and checks and strips the same salt. Both
 * key constants pass through FromHex before ImportCspBlob.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Taltatia.RemoteAccess.App.Utils
{
    public static class EncryptionExtensions
    {
        /// <summary>
        /// Public key CSP blob written as "0x" followed by two hex digits per byte; only
        /// EncryptPassword imports it.
        /// </summary>
        private const string publicKey = "0x0602000000a40000525341310008000001000100292ea6455e824b44b3bde89367fe1d01ac44913723a7ace35f8fbdb09748c09efca85c5358d862a2d529d0716c87408545d9732e965d0aa7fbb3b8efacb6667f8a8f6f2862d70f20bcd32955bd5cc21613892e81c377ee0deed8dc7d22a0ccc28817e7f0edf2d3e2dcd5d9df01be1498d5c5ee3343a1176bd163ca77b81097449fc270d4f5b48bd714fe2c5c2f9f724d0af38883d1525393e850b0edbeb23eba1228337ceee64b820443aa87f951a60bb84504dc1c7bd3708099107b2ef803824aeaf5b06c23b65296fcc4697dfdf07863ec70d4f57b7be0ea099f7a8f778e76d8a332b2c2b77c515812fd372509f5ff6bdc1e8dc2bd2108caf2b5b71bfd55ab";
        /// <summary>
        /// Private key CSP blob in the same "0x" hex form, imported only by DecryptPassword.
        /// </summary>
        private const string privateKey = "0x<PRIVATE_KEY_CSP_BLOB_PLACEHOLDER>";

        /// <summary>
        /// Returns "KRC:" followed by Base64 of the TripleDES-encrypted UTF-8 address; the same
        /// input always gives the same output because the key is fixed.
        /// </summary>
        public static string EncodeServerAddress(string serverAddress)
        {
            const string hashKey = "HASH_KEY_PLACEHOLDER_24B";
            var serverAddressBytes = Encoding.UTF8.GetBytes(serverAddress);

            using var tdes = TripleDES.Create();
            // The key string must encode to 16 or 24 bytes, or the Key setter throws, so non-ASCII
            // characters in it would change the length.
            tdes.Key = Encoding.UTF8.GetBytes(hashKey);
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            // PKCS7 pads to the next 8-byte block: a 13-byte address becomes 16 bytes, which is 24
            // Base64 characters.
            var encryptedServerAddressBytes = tdes.CreateEncryptor().TransformFinalBlock(serverAddressBytes, 0, serverAddressBytes.Length);
            tdes.Clear();
            return "KRC:" + Convert.ToBase64String(encryptedServerAddressBytes);
        }

        /// <summary>
        /// The "0x" prefix is required; a trailing odd digit is dropped because the length is
        /// truncated, so "0x0A1" gives the single byte 0x0A.
        /// </summary>
        private static byte[] FromHex(string hex)
        {
            if (!hex.StartsWith("0x", StringComparison.Ordinal))
            {
                throw new ArgumentException("Value has to start with 0x", nameof(hex));
            }

            int newLength = (hex.Length - 2) / 2;
            byte[] arr = new byte[newLength];
            for (int i = 0; i < newLength; i++)
            {
                // Byte i is read from characters 2+2i and 3+2i, just past the prefix.
                string hexBytePart = hex.Substring((i + i) + 2, 2);
                arr[i] = Convert.ToByte(hexBytePart, 16);
            }
            return arr;
        }

        /// <summary>
        /// Empty input gives "", and input already starting with "RSA:" is returned unchanged, so
        /// such a value is not encrypted a second time.
        /// </summary>
        public static string EncryptPassword(this System.Security.SecureString password, string firmId)
        {
            if (password.Length < 1)
            {
                return "";
            }
            string str = password.ConvertToString();
            if (str.StartsWith("RSA:", StringComparison.Ordinal))
            {
                return str;
            }
            using (var rsa = new RSACryptoServiceProvider())
            {
                var pubKey = FromHex(publicKey);
                rsa.ImportCspBlob(pubKey);
                var keySize = rsa.ExportParameters(false).Modulus?.Length ?? throw new ApplicationException("Modulus in RSA parameters is null");
                // PKCS#1 v1.5 padding takes 11 bytes, so a 256-byte modulus allows at most 245
                // payload bytes.
                int maxPayloadBytes = keySize - 11;

                string salt = firmId;
                // firmId must not be null; " Acme/North" becomes "salted/acme,north/".
                salt = "salted/" + salt.Replace("/", ",").Trim().ToLowerInvariant() + "/";
                str = salt + str;

                var payloadBytes = Encoding.UTF8.GetBytes(str);
                byte[] bytesToEncrypt = payloadBytes;
                byte[] encryptedBytes;
                if (payloadBytes.Length <= maxPayloadBytes)
                {
                    encryptedBytes = rsa.Encrypt(bytesToEncrypt, RSAEncryptionPadding.Pkcs1);
                    // The RSA output is stored byte-reversed; DecryptPassword reverses it back
                    // before decrypting.
                    encryptedBytes = encryptedBytes.Reverse().ToArray();
                    return "RSA:" + Convert.ToBase64String(encryptedBytes);
                }

                // The payload is larger than what RSA can natively encrypt.
                using (TripleDES des = TripleDES.Create())
                {
                    if (payloadBytes.Length > maxPayloadBytes)
                    {
                        // TripleDES defaults to a 192-bit key, so 24 random bytes are generated,
                        // and RSA encrypts these in place of the payload.
                        byte[] tripleDesKey = new byte[des.KeySize / 8];
                        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(tripleDesKey);
                            bytesToEncrypt = tripleDesKey;
                            des.Key = tripleDesKey;
                            des.Mode = CipherMode.ECB;
                            des.Padding = PaddingMode.PKCS7;
                        }
                    }

                    encryptedBytes = rsa.Encrypt(bytesToEncrypt, RSAEncryptionPadding.Pkcs1);
                    encryptedBytes = encryptedBytes.Reverse().ToArray();

                    if (payloadBytes.Length > maxPayloadBytes)
                    {
                        using ICryptoTransform encryptor = des.CreateEncryptor();
                        var encryptedData = encryptor.TransformFinalBlock(payloadBytes, 0, payloadBytes.Length);
                        // Layout: the reversed RSA block of exactly modulus length, then the
                        // TripleDES ciphertext; a 300-byte payload with a 256-byte modulus gives
                        // 256 + 304 bytes.
                        encryptedBytes = encryptedBytes.Concat(encryptedData).ToArray();
                    }
                    return "RSA:" + Convert.ToBase64String(encryptedBytes);
                }
            }
        }

        /// <summary>
        /// Empty input gives "", and values without the "RSA:" prefix are returned unchanged as
        /// plain text.
        /// </summary>
        public static string DecryptPassword(this System.Security.SecureString password, string firmId)
        {
            if (password.Length < 1)
            {
                return "";
            }
            var encrypted = password.ConvertToString();
            if (!encrypted.StartsWith("RSA:", StringComparison.Ordinal))
            {
                return encrypted;
            }
            var data = Convert.FromBase64String(encrypted[4..]);

            using var rsa = new RSACryptoServiceProvider();
            var privKey = FromHex(privateKey);
            rsa.ImportCspBlob(privKey);
            int keySizeBytes = rsa.ExportParameters(false).Modulus?.Length ?? throw new ApplicationException("Modulus in RSA parameters is null");
            var rsaEncoded = data;
            // Data longer than the modulus is the hybrid form, whose first modulus-length bytes
            // hold the RSA block.
            if (data.Length > keySizeBytes)
            {
                rsaEncoded = new byte[keySizeBytes];
                Buffer.BlockCopy(data, 0, rsaEncoded, 0, keySizeBytes);
            }
            rsaEncoded = rsaEncoded.Reverse().ToArray();
            var decrypted = rsa.Decrypt(rsaEncoded, RSAEncryptionPadding.Pkcs1);

            if (data.Length > keySizeBytes)
            {
                var remainingData = data[keySizeBytes..];
                using (TripleDES tdes = TripleDES.Create())
                {
                    // In the hybrid form the RSA plaintext is the TripleDES key, not the password.
                    tdes.Key = decrypted;
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;
                    using ICryptoTransform decryptor = tdes.CreateDecryptor();
                    decrypted = decryptor.TransformFinalBlock(remainingData, 0, remainingData.Length);
                }
            }

            var s = Encoding.UTF8.GetString(decrypted);
            string salt = firmId;
            salt = "salted/" + salt.Replace("/", ",").Trim().ToLowerInvariant() + "/";
            // The firmId must match the one used when encrypting, or this throws.
            if (!s.StartsWith(salt, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Invalid salt");
            }
            return s[salt.Length..];
        }
    }
}
