using System;
using System.IO;
using System.Security.Cryptography;
using SelroVo.Logging;
using SelroVo.Net;

namespace SelroVo.Helper
{
    /// <summary>
    /// MD5 checks of downloaded files. The hash of "file" is kept in "file.md5", on the server as
    /// well as locally.
    /// </summary>
    public static class HashCheck
    {
        public static string GetHashFileForCheck(string file)
        {
            return file + ".md5";
        }

        /// <summary>
        /// MD5 of the file as lower-case hex.
        /// </summary>
        public static string GetMd5FromFile(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// True when the file matches the hash stored next to it; false without a stored hash.
        /// </summary>
        public static bool CheckHashForExistingFile(string file)
        {
            string hashFile = GetHashFileForCheck(file);
            if (!File.Exists(file) || !File.Exists(hashFile))
            {
                return false;
            }

            return IsSameHash(File.ReadAllText(hashFile), GetMd5FromFile(file));
        }

        /// <summary>
        /// Compares the local file with the hash published next to it on the server. Without a
        /// local file or a readable server hash there is nothing that differs.
        /// </summary>
        public static bool LocalHashMatchesWebHash(string localFile, string webAddress)
        {
            if (!File.Exists(localFile))
            {
                return true;
            }

            string webHashFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(localFile) + "." + Guid.NewGuid().ToString("N") + ".md5");
            try
            {
                DownloadFunctions.FileDownload(GetHashFileForCheck(webAddress), webHashFile, true, true);
                string webHash = File.Exists(webHashFile) ? File.ReadAllText(webHashFile) : null;
                return string.IsNullOrWhiteSpace(webHash) || IsSameHash(webHash, GetMd5FromFile(localFile));
            }
            catch (Exception ex)
            {
                Default.Warning("LocalHashMatchesWebHash " + webAddress + ": " + ex.Message);
                return true;
            }
            finally
            {
                IO.Files.DeleteFile(webHashFile);
            }
        }

        /// <summary>
        /// A stored hash may be followed by the file name ("hash  name"), as md5sum writes it.
        /// </summary>
        private static bool IsSameHash(string storedHash, string hash)
        {
            string[] parts = storedHash.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 && string.Equals(parts[0], hash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
