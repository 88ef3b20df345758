using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;
using ZFile = Zennelia.FileSystem.File;

namespace Zennelia.Tests
{
    public class FileHelperTests
    {
        [Fact]
        public void CopiesOnlyChangedFilesAndHashesThem()
        {
            using (var folders = new TestFolders())
            {
                var source = folders.Sub("src");
                var dest = folders.Sub("dst");
                var sourceFile = Path.Combine(source, "a.dat");
                File.WriteAllText(sourceFile, "12345");

                // The destination file is missing, so the first call copies.
                Assert.True(ZFile.CopyIfChanged(source, dest, "a.dat"));
                // Same size and a newer destination: nothing to copy.
                File.SetLastWriteTime(Path.Combine(dest, "a.dat"), DateTime.Now.AddMinutes(1));
                Assert.False(ZFile.CopyIfChanged(source, dest, "a.dat"));

                // Succeeds on an existing file; the caller owns and disposes the stream.
                Assert.True(ZFile.TryGetStream(sourceFile, FileMode.Open, FileAccess.Read, 3, out var stream));
                stream.Dispose();
                // The patterns are regular expressions matched regardless of case: the upper-case
                // name matches the lower-case pattern.
                Assert.True(ZFile.IsMatchFilename("Plan.DWG", new[] { @"\.dwg$", @"\.dxf$" }));
                // The copy is byte-identical, so its MD5 equals the source's.
                Assert.Equal(MD5.Create().ComputeHash(File.ReadAllBytes(sourceFile)), ZFile.ComputeHash(Path.Combine(dest, "a.dat")));
            }
        }

        [Fact]
        public void IoErrorsGiveFalseInsteadOfThrowing()
        {
            using (var folders = new TestFolders())
            {
                var source = folders.Sub("src");
                File.WriteAllText(Path.Combine(source, "a.dat"), "x");
                var noFolder = Path.Combine(folders.Root, "no", "such");

                // A missing destination folder gives false rather than an exception.
                Assert.False(ZFile.TryCopyTo(source, noFolder, "a.dat"));
                Assert.False(ZFile.TryCopyIfExist(source, noFolder, "a.dat"));
                // A missing source counts as success: there is nothing to copy.
                Assert.True(ZFile.TryCopyIfExist(source, noFolder, "missing.dat"));
                Assert.False(ZFile.TryGetStream(Path.Combine(source, "missing.dat"), FileMode.Open, FileAccess.Read, 3, out var stream));
                // On failure the out stream is null.
                Assert.Null(stream);
            }
        }
    }
}
