/*
 * Provides shared helpers for the sync: reading a label line from a text file, joining path
 * segments onto a URI, hashing local files with MD5 and comparing them against a downloaded
 * checksum, and probing which security protocol values let a request to an address succeed.
 * Encrypter wraps a Rijndael algorithm whose key and IV come either from the caller or from an
 * embedded resource blob, and converts strings to Base64 ciphertext and back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Zennelia.InstallSync.Helper
{
    public static class Common
    {
        /// <summary>
        /// Reads the whole file and returns its first line, or its second when fsn is true; a file
        /// with too few lines throws IndexOutOfRangeException.
        /// </summary>
        public static string GetLabelFromFile(string file, bool fsn = false)
        {
            string[] lines = File.ReadAllLines(file);
            if (!fsn)
            {
                return lines[0];
            }
            return lines[1];
        }

        public static Uri Append(this Uri uri, params string[] paths)
        {
            return new Uri(paths.Aggregate(uri.AbsoluteUri, (current, path) =>
                string.Format("{0}/{1}", current.TrimEnd('/'), path.TrimStart('/'))));
        }

        ///<summary>
        /// Calculates the md5 of a file and returns a string.
        ///
        /// In case of an error while performing IO, it returns the error message
        ///</summary>
        public static string GetMd5OfFile(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                try
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        // BitConverter.ToString yields uppercase hex pairs joined by hyphens, such
                        // as 0A-1B-..., so a remote checksum must use exactly that form to compare
                        // equal.
                        return BitConverter.ToString(md5.ComputeHash(stream));
                    }
                }
                catch (IOException ex)
                {
                    // The error text is returned in place of a hash, so a comparison against a
                    // checksum normally fails instead of throwing; exceptions other than
                    // IOException still propagate.
                    return ex.Message;
                }
            }
        }

        ///<summary>
        /// Lädt die md5 Datei vom HTTP-Server und vergleicht sie mit der MD5 des lokalen Files.
        /// Liefert "true", wenn keine Checksumme vorliegt oder sie übereinstimmt.
        /// Bei einem Missmatch oder einem Fehler beim Herunterladen liefert die Funktion "false" zurück.
        ///</summary>
        public static bool Md5Matches(string destinationFileName, string url, out string md5)
        {
            // Stays empty when the download throws or leaves no file.
            md5 = "";
            using (ZenneliaHttpClient httpClient = new ZenneliaHttpClient())
            {
                try
                {
                    // The checksum is saved beside the target with a .hash suffix and is left on
                    // disk afterwards.
                    string md5FileName = destinationFileName + ".hash";
                    httpClient.DownloadFile(new Uri(url), md5FileName);
                    
                    if (File.Exists(md5FileName))
                    {
                        md5 = File.ReadAllText(md5FileName);
                    }
                }
                catch (Exception)
                {
                    // Any download failure counts as a failed check, even though a missing
                    // checksum alone would pass.
                    return false;
                }

                // The downloaded text is compared verbatim, so a trailing newline in the .hash
                // file makes a correct checksum fail.
                if (string.IsNullOrEmpty(md5) || GetMd5OfFile(destinationFileName) == md5)
                {
                    return true;
                }
            }

            return false;
        }

        ///<summary>
        /// Vergleicht den lokalen MD5-Wert mit dem externen MD5-Wert.
        /// Schlägt die übergabe des MD5-Wertes fehl, wird "true" zurückgegeben.
        /// Der Rückgabewert ist nur false, wenn die Checksumme nicht übereinstimmt.
        ///</summary>
        public static bool CompareMd5(string filnameLocal, string md5)
        {
            if (string.IsNullOrEmpty(md5))
            {
                return true;
            }
            return GetMd5OfFile(filnameLocal) == md5;
        }

        /// <summary>
        /// T must be an enum type, otherwise Enum.GetValues throws ArgumentException.
        /// </summary>
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
        
        /// <summary>
        /// Sends one request per SecurityProtocolType value, each time setting the process-wide
        /// ServicePointManager protocol, and records whether a response arrived within two seconds.
        /// Because the setting is global, other requests running meanwhile use whichever protocol
        /// is being tested.
        /// </summary>
        public static System.Collections.Generic.Dictionary<SecurityProtocolType,bool> ProcessProtocols(string address)
        {
            System.Collections.Generic.Dictionary<SecurityProtocolType, bool> dict = new System.Collections.Generic.Dictionary<SecurityProtocolType, bool>();
            var originalValue = ServicePointManager.SecurityProtocol;
            ServicePointManager.Expect100Continue = true;

            foreach (SecurityProtocolType protocol in GetValues<SecurityProtocolType>())
            {
                try
                {
                    ServicePointManager.SecurityProtocol = protocol;
                    WebRequest request = WebRequest.Create(address);
                    request.Timeout = 2000;
                    using (request.GetResponse()) { }
                    dict.Add(protocol, true);
                }
                catch
                {
                    // Every failure, including timeouts and unsupported values, is recorded as
                    // false and the loop moves on to the next protocol.
                    dict.Add(protocol, false);
                }
            }
            ServicePointManager.SecurityProtocol = originalValue;
            return dict;
        }
    }

    /// <summary>
    /// Owns its Rijndael instance and disposes it with itself; text encrypted by one instance
    /// decrypts only with the same key and IV.
    /// </summary>
    public class Encrypter : IDisposable
    {
        private readonly RijndaelManaged _algorithm;

        public Encrypter()
        {
            byte[] cryptedBin = Properties.Resources.Zennelia_Bin;
            _algorithm = (RijndaelManaged) GetAlgorithm(cryptedBin);
        }

        public Encrypter(byte[] key, byte[] iv)
        {
            // Rijndael accepts 128-, 192- or 256-bit keys and a block-sized IV; other sizes make
            // the setters throw.
            _algorithm = new RijndaelManaged {Key = key, IV = iv};
        }

        public void Dispose()
        {
            _algorithm.Dispose();
        }

        public string Encrypt(string data)
        {
            var encoding = new UTF8Encoding();
            ICryptoTransform encryptor = _algorithm.CreateEncryptor();
            using (encryptor)
            {
                return Convert.ToBase64String(Transform(encoding.GetBytes(data), encryptor));
            }
        }

        public string Decrypt(string data)
        {
            var encoding = new UTF8Encoding();
            ICryptoTransform decryptor = _algorithm.CreateDecryptor();
            using (decryptor)
            {
                // Throws FormatException for text that is not Base64, and CryptographicException
                // when the padding does not check out, as with a wrong key.
                return encoding.GetString(Transform(Convert.FromBase64String(data), decryptor));
            }
        }

        /// <summary>
        /// Pushes the whole input through a write-mode CryptoStream into memory; FlushFinalBlock
        /// must run before ToArray so the final padded block is written.
        /// </summary>
        private byte[] Transform(byte[] data, ICryptoTransform cryptoTransform)
        {
            var memoryStream = new MemoryStream();
            using (memoryStream)
            {
                var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                using (cryptoStream)
                {
                    cryptoStream.Write(data, 0, data.Length);
                    cryptoStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Reads a 32-bit length followed by that many key bytes, then a second length and the IV
        /// bytes. If the blob is shorter than a length claims, ReadBytes returns fewer bytes and
        /// the Key or IV setter rejects the size.
        /// </summary>
        internal static object GetAlgorithm(byte[] crypted)
        {
            var mem = new MemoryStream(crypted);
            var algorithm = new RijndaelManaged();

            var reader = new BinaryReader(mem);
            int length = reader.ReadInt32();
            algorithm.Key = reader.ReadBytes(length);
            length = reader.ReadInt32();
            algorithm.IV = reader.ReadBytes(length);

            reader.Close();
            mem.Close();

            return algorithm;
        }
    }
}
