using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SelroVo.Helper;
using SelroVo.Integrity.Cryptography;
using SelroVo.IO;

namespace SelroVo.Integrity
{
    /// <summary>
    /// Checks files against the CRC values of their zip: the installed files of a release against
    /// those written while it was installed and patched (CrcReaderWriter), or an unpacked zip
    /// against the zip itself. Deep compares every file, otherwise programs and libraries only.
    /// </summary>
    public class Checker
    {
        private readonly string _releaseName;
        private readonly bool _deep;
        private readonly bool _firstInstall;

        public Checker(string releaseName, bool deep = false, bool firstInstall = false)
        {
            _releaseName = releaseName;
            _deep = deep;
            _firstInstall = firstInstall;
        }

        /// <summary>
        /// False when the check could not be done: no release label, no CRC values or an error.
        /// The result then tells why.
        /// </summary>
        public bool TryCheckValidityForActiveRelease(out Result result)
        {
            result = new Result();
            try
            {
                // A null or empty release name never resolves a folder, so it is reported as
                // LabelNotFound, the same as a release without the label file.
                string folder = string.IsNullOrEmpty(_releaseName) ? null : Directories.GetInstallationFolder(_releaseName);
                if (folder == null || !File.Exists(Path.Combine(folder, Constants.LabelFileInstallation)))
                {
                    result.ValidityResult = ValidityResult.LabelNotFound;
                    return false;
                }

                // With firstInstall this read may first record the values of the files present, so
                // a first check compares those files against themselves.
                Dictionary<string, string> values = new CrcReaderWriter(_releaseName, _deep, _firstInstall).ReadReleaseValues();
                if (values == null)
                {
                    result.ValidityResult = ValidityResult.CrcFileNotFound;
                    return false;
                }

                // Compare sets ValidityResult; returning true only means the check ran, not that
                // the files are valid.
                Compare(folder, values, result);
                Logging.Default.Info("Integrity check " + _releaseName + ": " + result.ValidityResult);
                return true;
            }
            catch (Exception ex)
            {
                Logging.Default.Error(ex);
                result.ValidityResult = ValidityResult.Unknown;
                return false;
            }
        }

        /// <summary>
        /// Missing and in-use files get their own words; every other state, CrcMismatch included,
        /// reads "changed". Each file goes on its own line below the header.
        /// </summary>
        public string GetInvalidIntegrityCheckMessage(Dictionary<string, InvalidityState> invalidityResults)
        {
            bool german = Localization.IsGermanAdminUI();
            StringBuilder message = new StringBuilder(german
                ? "Die Installation " + _releaseName + " ist nicht in Ordnung:"
                : "The installation " + _releaseName + " is not valid:");
            foreach (KeyValuePair<string, InvalidityState> file in invalidityResults)
            {
                string state;
                switch (file.Value)
                {
                    case InvalidityState.FileMissing:
                        state = german ? "fehlt" : "missing";
                        break;
                    case InvalidityState.CouldNotCalculateCrcFileInUse:
                        state = german ? "in Benutzung" : "in use";
                        break;
                    default:
                        state = german ? "verändert" : "changed";
                        break;
                }

                message.AppendLine().Append(file.Key).Append(": ").Append(state);
            }

            return message.ToString();
        }

        /// <summary>
        /// Writes the CRC values of the zip's release files for the release; they replace the
        /// release's values for the same files.
        /// </summary>
        public void WriteCrcValuesByFile(string zipFile)
        {
            if (!File.Exists(zipFile))
            {
                Logging.Default.Warning("WriteCrcValuesByFile: not found " + zipFile);
                return;
            }

            Dictionary<string, string> values = ReadZipValues(zipFile);
            // The keys are copied first because removing entries while enumerating Keys would
            // throw. Installation-process files are dropped, so they never become values the
            // release must have.
            foreach (string key in values.Keys.Where(k => !CrcReaderWriter.IsReleaseFile(k)).ToList())
            {
                values.Remove(key);
            }

            new CrcReaderWriter(_releaseName, _deep, _firstInstall).WriteZipValues(zipFile, values);
        }

        /// <summary>
        /// Checks the zip against its ".md5" file and the folder it was unpacked into against the
        /// zip.
        /// </summary>
        public Result CheckZipValid(string zipFile, string folder)
        {
            Result result = new Result();
            if (!File.Exists(zipFile))
            {
                result.ValidityResult = ValidityResult.ZipNotFound;
            }
            else if (!Directory.Exists(folder))
            {
                result.ValidityResult = ValidityResult.ZipFileOrExtractedDirNotFound;
            }
            else if (!File.Exists(HashCheck.GetHashFileForCheck(zipFile)))
            {
                result.ValidityResult = ValidityResult.HashNotFound;
            }
            else if (!HashCheck.CheckHashForExistingFile(zipFile))
            {
                result.ValidityResult = ValidityResult.ZipDoesNotMatchHash;
            }
            else
            {
                // Reached only when the zip and its hash file exist and the hash matches; the
                // first failing condition is the one reported.
                Compare(folder, ReadZipValues(zipFile), result);
            }

            return result;
        }

        private void Compare(string folder, Dictionary<string, string> values, Result result)
        {
            // Only keys chosen by IsChecked are compared; files in the folder that have no value
            // are never reported.
            foreach (KeyValuePair<string, string> value in values.Where(v => CrcReaderWriter.IsChecked(v.Key, _deep)))
            {
                string file = Path.Combine(folder, CrcReaderWriter.ToLocalPath(value.Key));
                if (!File.Exists(file))
                {
                    // Results are keyed by the stored form with '\', not by the local path.
                    result.InvalidityResults[value.Key] = InvalidityState.FileMissing;
                }
                else if (!Crc32.TryGetCrc32ForFile(file, out string crc))
                {
                    result.InvalidityResults[value.Key] = InvalidityState.CouldNotCalculateCrcFileInUse;
                }
                else if (!string.Equals(crc, value.Value, StringComparison.OrdinalIgnoreCase))
                {
                    result.InvalidityResults[value.Key] = InvalidityState.CrcMismatch;
                }
            }

            // Any missing or changed file makes the result Invalid. If only in-use files failed,
            // the result is CouldNotCalucateCrcForSomeFiles. With no entries it is Valid, so an
            // empty set of values also counts as Valid.
            if (result.InvalidityResults.Values.Any(s => s != InvalidityState.CouldNotCalculateCrcFileInUse))
            {
                result.ValidityResult = ValidityResult.Invalid;
            }
            else
            {
                result.ValidityResult = result.InvalidityResults.Count > 0 ? ValidityResult.CouldNotCalucateCrcForSomeFiles : ValidityResult.Valid;
            }
        }

        /// <summary>
        /// CRCs are computed from each entry's decompressed content, so they match the files as
        /// unpacked.
        /// </summary>
        private static Dictionary<string, string> ReadZipValues(string zipFile)
        {
            Dictionary<string, string> values = CrcReaderWriter.NewValues();
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFile))
            {
                // Directory entries end in a separator and hold no content; skipping them keeps
                // folder names out of the values.
                foreach (ZipArchiveEntry entry in archive.Entries.Where(e => !e.FullName.EndsWith("/") && !e.FullName.EndsWith("\\")))
                {
                    using (Stream stream = entry.Open())
                    {
                        // "bin/app.exe" becomes the key "bin\app.exe". A later entry whose key
                        // differs only in case or slash overwrites the earlier one.
                        values[CrcReaderWriter.ToKey(entry.FullName)] = Crc32.ToHex(Crc32.Compute(stream));
                    }
                }
            }

            return values;
        }
    }
}
