/*
 * Packs a file or a folder into a zip archive at a destination path; a new instance comes from
 * CreateInstance or the constructor. CreateArchive checks that both paths are non-empty, then
 * chooses a route by what the source is. A folder is zipped directly by
 * ZipFile.CreateFromDirectory. A single file is first copied into a new scratch folder beside it,
 * which is zipped the same way and then deleted, so the archive holds just that file at its root.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Zennelia.FileSystem.Compression
{
    public class ZipFileCompressor : IFileCompressor
    {
        public void CreateArchive(string sourcePath, string destinationPath)
        {
            ValidatePathsParameters(sourcePath, destinationPath);

            // An existing file takes priority. Only if no file has that path is it tried as a
            // folder, and a path that is neither raises ArgumentException.
            if (System.IO.File.Exists(sourcePath))
            {
                CreateZipArchiveFromFile(sourcePath, destinationPath);
            }
            else if (Directory.Exists(sourcePath))
            {
                CreateArchiveFromDirectory(sourcePath, destinationPath);
            }
            else
            {
                throw new ArgumentException("Invalid path for file or directory");
            }
        }

        public static ZipFileCompressor CreateInstance() { return new ZipFileCompressor(); }

        private void CreateZipArchiveFromFile(string sourcePath, string destinationPath)
        {
            var fileInfo = new FileInfo(sourcePath);
            var fileName = fileInfo.Name;
            var destinationArchiveFileName = Path.GetFileNameWithoutExtension(destinationPath);
            // When the file's folder name is empty, the method returns and no archive or error
            // results.
            if (string.IsNullOrEmpty(fileInfo.DirectoryName))
            {
                return;
            }
            // Example: source C:\data\report.txt and destination C:\out\backup.zip give the
            // scratch folder C:\data\backup.
            var tempDirectoryPath = Path.Combine(fileInfo.DirectoryName, destinationArchiveFileName);
            if (Directory.Exists(tempDirectoryPath))
            {
                // If that folder already exists, a suffix of an underscore and 32 hex digits from
                // a new Guid gives a fresh name, so no existing folder is reused.
                tempDirectoryPath = Path.Combine(fileInfo.DirectoryName, destinationArchiveFileName + "_" + Guid.NewGuid().ToString("N"));
            }
            var tempDirectory = Directory.CreateDirectory(tempDirectoryPath);
            // The copy is not set to overwrite. The temp folder is always newly created, so it
            // holds no earlier copy of the file.
            System.IO.File.Copy(sourcePath, Path.Combine(tempDirectoryPath, fileName));
            CreateArchiveFromDirectory(tempDirectoryPath, destinationPath);

            // The recursive delete removes the copied file along with the scratch folder.
            tempDirectory.Delete(true);
        }

        private void CreateArchiveFromDirectory(string sourcePath, string destinationPath)
        {
            // ZipFile throws if the destination archive already exists, since this overload does
            // not overwrite.
            ZipFile.CreateFromDirectory(sourcePath, destinationPath);
        }

        private static void ValidatePathsParameters(string sourcePath, string destinationPath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentNullException("destinationPath");
            }
        }
    }
}
