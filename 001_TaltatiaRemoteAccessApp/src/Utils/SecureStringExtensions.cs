/*
 * Converts between SecureString and string, copying through unmanaged Unicode memory that is
 * zeroed and freed in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class SecureStringExtensions
    {
        //
        // Convert between SecureString and String
        // See https://stackoverflow.com/questions/818704/how-to-convert-securestring-to-system-string
        //
        public static string ConvertToString(this SecureString secureString)
        {
            // A null SecureString gives an empty string.
            if (secureString == null)
                return "";

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                if (unmanagedString == IntPtr.Zero)
                {
                    return "";
                }
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs on every path, including both early returns, so the unmanaged copy is
                // cleared.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Copies characters one by one and returns a writable SecureString that the caller owns
        /// and disposes; a null input throws.
        /// </summary>
        public static SecureString ConvertToSecureString(string plain)
        {
            var ss = new SecureString();
            for (int i = 0; i < plain.Length; i++)
            {
                ss.AppendChar(plain[i]);
            }
            return ss;
        }
    }
}
