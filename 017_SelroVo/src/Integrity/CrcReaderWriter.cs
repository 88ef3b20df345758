using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelroVo.Integrity.Cryptography;
using SelroVo.IO;

namespace SelroVo.Integrity
{
    /// <summary>
    /// The CRC values of a release, kept in its folder of the Zennelia cache: "_crc.txt" holds the
    /// values its installed files must have, "_crc_&lt;zip name&gt;.txt" those of each zip put into
    /// it. Each line is "relative path;CRC", the path with '\' and the CRC as 8 hex digits.
    /// </summary>
    public class CrcReaderWriter
    {
        public const string CrcFileName = "_crc.txt";

        private readonly string _releaseName;
        private readonly bool _deep;
        private readonly bool _firstInstall;

        /// <summary>
        /// With firstInstall a release without CRC values first gets those of its present files
        /// (all of them when deep, else its programs and libraries).
        /// </summary>
        public CrcReaderWriter(string releaseName, bool deep, bool firstInstall)
        {
            _releaseName = releaseName;
            _deep = deep;
            _firstInstall = firstInstall;
        }

        internal string CrcFile => Path.Combine(Folder, CrcFileName);

        private string Folder => Path.Combine(Directories.GetZenneliaCachePath(), _releaseName);

        /// <summary>
        /// Adds or replaces the values of the given files (relative path → CRC).
        /// </summary>
        public void MergeFiles(Dictionary<string, string> files)
        {
            Dictionary<string, string> values = ReadReleaseValues() ?? NewValues();
            foreach (KeyValuePair<string, string> file in files)
            {
                values[ToKey(file.Key)] = file.Value;
            }

            Write(CrcFile, values);
        }

        /// <summary>
        /// Applies the values of the release's patch zips in the order of their names, so the
        /// values of a later patch win.
        /// </summary>
        public void MergeCrcPatches()
        {
            if (!Directory.Exists(Folder))
            {
                return;
            }

            Dictionary<string, string> values = ReadReleaseValues() ?? NewValues();
            foreach (string zip in Directory.GetFiles(Folder, "*.zip").OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase))
            {
                string zipValues = GetZipCrcFile(zip);
                if (File.Exists(zipValues))
                {
                    foreach (KeyValuePair<string, string> value in Read(zipValues))
                    {
                        values[value.Key] = value.Value;
                    }
                }
            }

            Write(CrcFile, values);
        }

        /// <summary>
        /// The values the release's files must have; null when there are none.
        /// </summary>
        internal Dictionary<string, string> ReadReleaseValues()
        {
            if (!File.Exists(CrcFile) && _firstInstall)
            {
                WriteFromReleaseFolder();
            }

            return File.Exists(CrcFile) ? Read(CrcFile) : null;
        }

        internal void WriteZipValues(string zipFile, Dictionary<string, string> zipValues)
        {
            Write(GetZipCrcFile(zipFile), zipValues);
            MergeFiles(zipValues);
        }

        /// <summary>
        /// Files whose name starts with '_' or that end in ".z" belong to the installation process
        /// (patch information, lists) and are not installed as release files.
        /// </summary>
        internal static bool IsReleaseFile(string relativePath)
        {
            string name = Path.GetFileName(ToLocalPath(relativePath));
            return !name.StartsWith("_") && !string.Equals(Path.GetExtension(name), ".z", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The files a check compares: all when deep, else programs and libraries.
        /// </summary>
        internal static bool IsChecked(string relativePath, bool deep)
        {
            string extension = Path.GetExtension(relativePath).ToLowerInvariant();
            return IsReleaseFile(relativePath) && (deep || extension == ".exe" || extension == ".dll");
        }

        internal static string ToKey(string relativePath)
        {
            return relativePath.Replace('/', '\\').TrimStart('\\');
        }

        internal static string ToLocalPath(string key)
        {
            return key.Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static Dictionary<string, string> NewValues()
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private string GetZipCrcFile(string zipFile)
        {
            return Path.Combine(Folder, "_crc_" + Path.GetFileNameWithoutExtension(zipFile) + ".txt");
        }

        private void WriteFromReleaseFolder()
        {
            string releaseFolder = Directories.GetInstallationFolder(_releaseName);
            if (!Directory.Exists(releaseFolder))
            {
                return;
            }

            Dictionary<string, string> values = NewValues();
            foreach (string file in Directory.GetFiles(releaseFolder, "*", SearchOption.AllDirectories))
            {
                string key = ToKey(file.Substring(releaseFolder.Length));
                if (IsChecked(key, _deep) && Crc32.TryGetCrc32ForFile(file, out string crc))
                {
                    values[key] = crc;
                }
            }

            Logging.Default.Info("CRC values recorded from the files of " + releaseFolder);
            Write(CrcFile, values);
        }

        private static Dictionary<string, string> Read(string file)
        {
            Dictionary<string, string> values = NewValues();
            foreach (string line in File.ReadAllLines(file))
            {
                int separator = line.LastIndexOf(';');
                if (separator > 0)
                {
                    values[line.Substring(0, separator)] = line.Substring(separator + 1).Trim();
                }
            }

            return values;
        }

        private static void Write(string file, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, values.OrderBy(v => v.Key, StringComparer.OrdinalIgnoreCase).Select(v => v.Key + ";" + v.Value));
        }
    }
}
