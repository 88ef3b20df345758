/*
 * Unpacks a zip archive into a folder through ExtractArchive. The source must be a non-empty path
 * to an existing file and the destination must be non-empty; the checks run in that order before
 * ZipFile extracts the archive.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Zennelia.FileSystem.Compression
{
    public class ZipFileExtractor : IFileExtractor
    {
        public static ZipFileExtractor CreateInstance() { return new ZipFileExtractor(); }

        private static void ValidatePathsParameters(string sourcePath, string destinationPath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            // This check runs before the destination is examined, so a missing archive is reported
            // even when the destination is also empty.
            if (!System.IO.File.Exists(sourcePath))
            {
                throw new FileNotFoundException("Archive " + sourcePath + " not found!");
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentNullException("destinationPath");
            }
        }

        public void ExtractArchive(string sourcePath, string destinationPath)
        {
            ValidatePathsParameters(sourcePath, destinationPath);
            ExtractArchiveToDirectory(sourcePath, destinationPath);
        }

        private void ExtractArchiveToDirectory(string sourcePath, string destinationPath)
        {
            // ZipFile places the entries under the destination folder and throws if an extracted
            // file would overwrite an existing one.
            ZipFile.ExtractToDirectory(sourcePath, destinationPath);
        }
    }
}
