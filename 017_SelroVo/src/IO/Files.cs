using System;
using System.IO;
using SelroVo.Logging;

namespace SelroVo.IO
{
    /// <summary>
    /// File operations that log failures instead of throwing.
    /// </summary>
    public static class Files
    {
        /// <summary>
        /// Copies with overwrite and creates the target folder when needed.
        /// </summary>
        public static bool CopyFile(string source, string destination)
        {
            try
            {
                string folder = Path.GetDirectoryName(destination);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.Copy(source, destination, true);
                return true;
            }
            catch (Exception ex)
            {
                Default.Error("CopyFile " + source + " -> " + destination + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the file is gone afterwards, also when it did not exist.
        /// </summary>
        public static bool DeleteFile(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                return true;
            }
            catch (Exception ex)
            {
                Default.Error("DeleteFile " + file + ": " + ex.Message);
                return false;
            }
        }
    }
}
