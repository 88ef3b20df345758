/*
 * Static helpers for working with files: opening with retries, copying with three different
 * success rules, detecting locks, matching names against patterns and hashing contents. Opening
 * and copying classify a caught exception with ExceptionMerge.IsIoException. I/O errors become a
 * false result, and other exceptions are rethrown. TryGetStream also uses IsFileLockedException to
 * tell a lock, which is worth retrying, from other I/O errors, which end the attempts at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using Zennelia.Common;

namespace Zennelia.FileSystem
{
    public class File
    {
        /// <summary>
        /// Makes at most countTries exclusive opens; a count of zero or less returns false without
        /// trying. Example: countTries 3 and a file locked every time give three opens and three
        /// 500 ms sleeps, including one after the last try, about 1.5 s in all, and then false.
        /// </summary>
        public static bool TryGetStream(string fileName, FileMode fileMode, FileAccess fileAccess, int countTries, out FileStream fileStream)
        {
            int tries = 0;
            fileStream = null;
            while (tries < countTries)
            {
                try
                {
                    // FileShare.None demands exclusive access, so any other open handle on the
                    // file makes this open fail.
                    fileStream = System.IO.File.Open(fileName, fileMode, fileAccess, FileShare.None);
                    return true;
                }
                catch(Exception exception)
                {
                    tries++;

                    // IO exception
                    if (ExceptionMerge.IsIoException(exception))
                    {
                        // File locked
                        if (IsFileLockedException(exception))
                        {
                            Thread.Sleep(500);
                        }
                        else
                        {
                            // IO exception and the file is not locked
                            return false;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the source file is absent, so false means only that the copy itself
        /// failed with an I/O error.
        /// </summary>
        public static bool TryCopyIfExist(string sourcePath, string destPath, string fileName)
        {
            bool done = true;

            var sourcePathCombined = Path.Combine(sourcePath, fileName);
            if (System.IO.File.Exists(sourcePathCombined))
            {
                var destPathCombined = Path.Combine(destPath, fileName);
                try
                {
                    System.IO.File.Copy(sourcePathCombined, destPathCombined, true);
                }
                catch (Exception exception)
                {
                    // IO exception
                    if (ExceptionMerge.IsIoException(exception))
                    {
                        done = false;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return done;
        }

        /// <summary>
        /// Unlike TryCopyIfExist, a missing source returns false here, so true means the copy was
        /// actually made.
        /// </summary>
        public static bool TryCopyTo(string sourcePath, string destPath, string fileName)
        {
            bool done = false;

            var sourcePathCombined = Path.Combine(sourcePath, fileName);
            if (System.IO.File.Exists(sourcePathCombined))
            {
                var destPathCombined = Path.Combine(destPath, fileName);
                try
                {
                    System.IO.File.Copy(sourcePathCombined, destPathCombined, true);
                    done = true;
                }
                catch (Exception exception)
                {
                    // IO exception
                    if (ExceptionMerge.IsIoException(exception))
                    {
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return done;
        }

        /// <summary>
        /// Copies when the destination is missing, differs in length or is older than the source.
        /// Example: same length and a source older than the destination means no copy and false.
        /// Copy errors are not caught.
        /// </summary>
        public static bool CopyIfChanged(string sourcePath, string destPath, string fileName)
        {
            var source = new FileInfo(Path.Combine(sourcePath, fileName));

            if (source.Exists)
            {
                var dest = new FileInfo(Path.Combine(destPath, fileName));

                if (!dest.Exists ||
                    dest.Length != source.Length ||
                    source.LastWriteTime.CompareTo(dest.LastWriteTime) > 0)
                {
                    source.CopyTo(dest.FullName, true);
                    return true;
                }
            }

            return false;
        }

        public static bool IsFileLockedException(Exception exception)
        {
            // The mask keeps the low 16 bits of the HRESULT, the Win32 error code; 0x80070020
            // gives 32. The codes 32 and 33 are the Windows sharing and lock violations.
            int errorCode = Marshal.GetHRForException(exception) & 65535;
            return errorCode == 32 || errorCode == 33;
        }

        public static bool IsFileLocked(string file)
        {
            FileStream stream = null;
            try
            {
                // Any IOException counts as locked, including a missing file, because
                // FileNotFoundException derives from IOException; other exceptions, such as denied
                // access, propagate.
                stream = System.IO.File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None);
                stream.Close();
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            return false;
        }

        public static bool IsMatchFilename(string name, IEnumerable<string> patterns)
        {
            // Each pattern is an unanchored regular expression, not a wildcard, so "txt" also
            // matches "mytxtfile.doc". An empty pattern list returns false.
            return patterns.Any(extension => 
                Regex.IsMatch(name, extension, RegexOptions.IgnoreCase));
        }

        public static byte[] ComputeHash(string file)
        {
            // Returns the 16-byte MD5 digest of the whole file, which is opened read-only.
            using (MD5 checkSumObject = MD5.Create())
            using (FileStream fs = System.IO.File.Open(file, FileMode.Open, FileAccess.Read))
                return checkSumObject.ComputeHash(fs);
        }
    }
}
