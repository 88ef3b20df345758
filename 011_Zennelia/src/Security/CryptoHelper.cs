/*
 * Wraps a stream in an AES (Rijndael) CryptoStream that encrypts on write or decrypts on read,
 * taking the key and IV from a PBKDF2 key object built by CreatePasswordKey. Rfc2898DeriveBytes
 * returns successive bytes on each GetBytes call, so both sides need a freshly created key object
 * from the same password and salt to get the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zennelia.Security
{
    /// <summary>
    /// Rfc2898DeriveBytesによるパスワード暗号化。
    /// </summary>
    public static class CryptoHelper
    {
        public static CryptoStream CreateEncryptStream(Stream stream, object passwordKey)
        {
            var cryptoStream = CreateCryptoStream(stream, passwordKey, true);
            return cryptoStream;
        }

        public static CryptoStream CreateDecryptStream(Stream stream, object passwordKey)
        {
            var decryptStream = CreateCryptoStream(stream, passwordKey, false);
            return decryptStream;
        }

        private static CryptoStream CreateCryptoStream(Stream stream, object password, bool encrypt)
        {
            var mode           = encrypt ? CryptoStreamMode.Write : CryptoStreamMode.Read;
            // Any other object makes the cast yield null, and the key and IV stay the ones
            // RijndaelManaged generated itself.
            var rfcPasswordKey = password as Rfc2898DeriveBytes;
            var aes            = new RijndaelManaged();

            if (rfcPasswordKey != null) {
                // With the default 256-bit key and 128-bit block this takes 32 key bytes, then the
                // next 16 as IV, so the order must not change.
                aes.Key = rfcPasswordKey.GetBytes(aes.KeySize / 8);
                aes.IV  = rfcPasswordKey.GetBytes(aes.BlockSize / 8);
            }

            var transform    = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
            var cryptoStream = new CryptoStream(stream, transform, mode);

            return cryptoStream;
        }

        public static object CreatePasswordKey(string password, string keySalt)
        {
            var length = keySalt.Length;

            var salt = new byte[length];
            // Each char becomes one salt byte; a char above 255 makes Convert.ToByte throw
            // OverflowException, and Rfc2898DeriveBytes rejects salts shorter than 8 bytes.
            for (var i = 0; i < length; i++) { salt[i] = Convert.ToByte(keySalt[i]); }

            var passwordKey = new Rfc2898DeriveBytes(password, salt);

            return passwordKey;
        }
    }
}
