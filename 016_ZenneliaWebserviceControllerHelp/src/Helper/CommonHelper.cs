using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Zennelia.Webservice.Controller.Helper
{
    public static class CommonHelper
    {
        /// <summary>
        /// Zips the files (entry name → path) into the temp folder; null when that fails.
        /// </summary>
        public static AttachmentData CreateZip(string baseName, Dictionary<string, string> entryNameToPath)
        {
            try
            {
                // Ticks in the name keep repeated zips with the same base name apart; the file
                // stays in the temp folder after the call.
                var zipPath = Path.Combine(Path.GetTempPath(), baseName + "_" + DateTime.Now.Ticks + ".zip");
                using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (var entry in entryNameToPath)
                    {
                        // The key is the name inside the archive and the value is the file on
                        // disk. One unreadable file fails the whole zip, and null is returned.
                        archive.CreateEntryFromFile(entry.Value, entry.Key);
                    }
                }

                return new AttachmentData { FilePath = zipPath, FileName = Path.GetFileName(zipPath) };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] GetFileContentFromFilePath(string filePath)
        {
            // Loads the whole file into memory; throws when the file is missing.
            return File.ReadAllBytes(filePath);
        }
    }
}
