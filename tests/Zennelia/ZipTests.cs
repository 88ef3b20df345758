/*
 * Round-trips a folder and a single file through ZipFileCompressor and ZipFileExtractor inside a
 * TestFolders scope. It also checks which paths they refuse. The instances come from
 * CreateInstance or from the constructors.
 */
using System;
using System.IO;
using Xunit;
using Zennelia.FileSystem.Compression;

namespace Zennelia.Tests
{
    public class ZipTests
    {
        [Fact]
        public void DirectoryAndSingleFileRoundTrip()
        {
            using (var folders = new TestFolders())
            {
                var source = folders.Sub("source");
                File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");
                var dirZip = Path.Combine(folders.Root, "dir.zip");
                var fileZip = Path.Combine(folders.Root, "file.zip");

                IFileCompressor compressor = ZipFileCompressor.CreateInstance();
                compressor.CreateArchive(source, dirZip);
                // One archive is made from the whole source folder, with its sub folder, and one
                // from the single file a.txt.
                compressor.CreateArchive(Path.Combine(source, "a.txt"), fileZip);

                IFileExtractor extractor = ZipFileExtractor.CreateInstance();
                var outDir = Path.Combine(folders.Root, "out");
                extractor.ExtractArchive(dirZip, outDir);
                Assert.Equal("beta", File.ReadAllText(Path.Combine(outDir, "sub", "b.txt")));
                var outFile = Path.Combine(folders.Root, "outfile");
                // The single-file archive is extracted into outfile as a folder, and a.txt lands
                // inside it.
                extractor.ExtractArchive(fileZip, outFile);
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(outFile, "a.txt")));
                // The temporary folder named after the archive is gone again.
                Assert.False(Directory.Exists(Path.Combine(source, "file")));
                // A folder that already bears the archive's name is left as it was.
                compressor.CreateArchive(Path.Combine(source, "a.txt"), Path.Combine(folders.Root, "sub.zip"));
                // The source folder already has a sub folder holding b.txt, so after creating
                // sub.zip it must still read beta.
                Assert.Equal("beta", File.ReadAllText(Path.Combine(source, "sub", "b.txt")));
            }
        }

        [Fact]
        public void MissingPathsAreRefused()
        {
            using (var folders = new TestFolders())
            {
                var missing = Path.Combine(folders.Root, "missing");
                // A missing archive gives FileNotFoundException, a missing source
                // ArgumentException, and an empty archive path ArgumentNullException.
                Assert.Throws<FileNotFoundException>(() => new ZipFileExtractor().ExtractArchive(missing + ".zip", folders.Root));
                Assert.Throws<ArgumentException>(() => new ZipFileCompressor().CreateArchive(missing, missing + ".zip"));
                Assert.Throws<ArgumentNullException>(() => new ZipFileCompressor().CreateArchive(folders.Root, ""));
            }
        }
    }
}
