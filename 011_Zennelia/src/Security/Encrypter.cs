using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zennelia.Security
{
    /// <summary>
    /// Encrypts and decrypts strings (UTF-8, Base64) with the product's AES key blob
    /// (int32 length + key, int32 length + IV).
    /// </summary>
    public class Encrypter : IDisposable
    {
        private readonly RijndaelManaged _algorithm;

        public Encrypter()
        {
            // Key and IV come from an embedded resource, so every installation uses the same ones.
            byte[] cryptedBin = Properties.Resources.Zennelia_Bin;
            _algorithm = GetAlgorithm(cryptedBin);
        }

        public void Dispose()
        {
            // Use the object in a using block so that the algorithm is released.
            _algorithm.Dispose();
        }

        public string Encrypt(string data)
        {
            var encoding = new UTF8Encoding();
            using (ICryptoTransform encryptor = _algorithm.CreateEncryptor())
            {
                // With a fixed key and IV, the same input always yields the same output.
                return Convert.ToBase64String(Transform(encoding.GetBytes(data), encryptor));
            }
        }

        public string Decrypt(string data)
        {
            var encoding = new UTF8Encoding();
            using (ICryptoTransform decryptor = _algorithm.CreateDecryptor())
            {
                // Throws FormatException on input that is not Base64, and CryptographicException
                // when the padding does not match, for example when the data was encrypted with
                // another key.
                return encoding.GetString(Transform(Convert.FromBase64String(data), decryptor));
            }
        }

        private static byte[] Transform(byte[] data, ICryptoTransform cryptoTransform)
        {
            using (var memoryStream = new MemoryStream())
            using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(data, 0, data.Length);
                // Writes the padded last block; ToArray is complete only after this call.
                cryptoStream.FlushFinalBlock();
                return memoryStream.ToArray();
            }
        }

        private static RijndaelManaged GetAlgorithm(byte[] crypted)
        {
            var algorithm = new RijndaelManaged();
            using (var reader = new BinaryReader(new MemoryStream(crypted)))
            {
                // Blob layout: int32 length, key bytes, int32 length, IV bytes. A length that is
                // invalid for AES makes the Key or IV setter throw.
                int length = reader.ReadInt32();
                algorithm.Key = reader.ReadBytes(length);
                length = reader.ReadInt32();
                algorithm.IV = reader.ReadBytes(length);
            }
            return algorithm;
        }
    }
}
