using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zennelia.InstallSync;

namespace Zennelia.Tests.InstallSync
{
    /// <summary>
    /// Release mirror runs against the download stand-in (stubs/download-server): InstallSync/ is
    /// complete, InstallSyncMissing/ lacks a patch, InstallSyncBadHash/ has a wrong patch hash.
    /// </summary>
    public class SyncerTests
    {
        private const string Server = "http://127.0.0.1:8090/";

        /// <summary>
        /// Runs one sync and collects every progress report; the lock guards the list because
        /// reports may come from another thread.
        /// </summary>
        private static List<Tuple<int, string, Result>> Sync(string tree, string syncDir)
        {
            var progress = new List<Tuple<int, string, Result>>();
            var completed = new ManualResetEventSlim();
            var syncer = new Syncer(Server + tree + "/", syncDir);
            syncer.ProgressChanged += (value, text, result) => { lock (progress) { progress.Add(Tuple.Create(value, text, result)); } };
            // Subscribed before Start, so a quick completion cannot be missed.
            syncer.Completed += completed.Set;
            syncer.Start();
            // Fails the test after two minutes instead of letting it hang.
            Assert.True(completed.Wait(TimeSpan.FromMinutes(2)));
            return progress;
        }

        private static string NewSyncDir()
        {
            // A new folder per test, so each sync starts from an empty mirror.
            return Path.Combine(Path.GetTempPath(), "zennelia-sync-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void MirrorsTheRelease()
        {
            var dir = NewSyncDir();
            try
            {
                var progress = Sync("InstallSync", dir);

                foreach (var file in new[] { "ZenneliaSync.Controlled.txt", "SelvoTor.msi", "SelvoTor/FSO_5.2.0.msi", "R-2024-1/Patches/Patch_2.txt",
                    "ZenneliaAddon/AddOn_1.txt", "Readme_R-2024-1.txt", "Readme_S-2024-1.txt" })
                {
                    Assert.True(File.Exists(Path.Combine(dir, file)), file);
                }
                // The last report is the final one and carries the end text.
                Assert.Equal("Beendet", progress.Last().Item2);
                Assert.DoesNotContain(progress, p => p.Item3 != Result.Okay);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SecondSyncSkipsUnchangedPackagesAndFetchesAChangedOne()
        {
            var dir = NewSyncDir();
            try
            {
                Sync("InstallSync", dir);
                string patch = Path.Combine(dir, "R-2024-1/Patches/Patch_1.txt");
                string served = File.ReadAllText(patch);
                // The changed content no longer matches the server's package, so the second sync
                // must fetch it again.
                File.WriteAllText(patch, "changed");

                var progress = Sync("InstallSync", dir);

                Assert.Equal(served, File.ReadAllText(patch));
                // the setup, Patch_2.txt and AddOn_1.txt
                Assert.Equal(3, progress.Count(p => p.Item2 == "No different package found, skip download"));
                Assert.Equal("Beendet", progress.Last().Item2);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MissingPatchIsReportedAsError()
        {
            var dir = NewSyncDir();
            try
            {
                var progress = Sync("InstallSyncMissing", dir);

                // The missing file is reported on its own, as an error, and is not created.
                Assert.Contains(progress, p => p.Item3 == Result.Error && p.Item2.EndsWith("Patch_2.txt"));
                Assert.False(File.Exists(Path.Combine(dir, "R-2024-1/Patches/Patch_2.txt")));
                // One missing file ends the whole run as a warning, not an error.
                Assert.Equal(Result.Warning, progress.Last().Item3);
                Assert.StartsWith("BeendetMit Fehlern", progress.Last().Item2);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HashMismatchIsReportedAsWarning()
        {
            var dir = NewSyncDir();
            try
            {
                var progress = Sync("InstallSyncBadHash", dir);

                // A wrong hash is only a warning, both for the file and for the whole run.
                Assert.Contains(progress, p => p.Item3 == Result.Warning && p.Item2.EndsWith("Patch_2.txt"));
                Assert.Equal(Result.Warning, progress.Last().Item3);
                Assert.EndsWith("MD5 Sum missmatch.", progress.Last().Item2);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
