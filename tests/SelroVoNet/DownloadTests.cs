using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Dialogs;
using SelroVo.Enums;
using SelroVo.Installation;
using SelroVo.Integrity;
using SelroVo.Net;
using SelroVo.Registry;
using Xunit;
using Zennelia.Tests.SelroVoBase;

namespace Zennelia.Tests.SelroVoNet
{
    public class DownloadTests
    {
        /// <summary>
        /// Each test makes its own fixture, so the settings are set and put back test by test.
        /// </summary>
        private const string R = DownloadServerFixture.Release;

        [Fact]
        public void NextReleaseReleaseListAndSideInstallationComeFromTheServer()
        {
            using (new DownloadServerFixture())
            {
                Assert.Equal(R, Release.GetNextReleaseNameFromDownload());
                // The list is expected oldest first.
                Assert.Equal(new[] { "R-2024-1", R }, Release.GetAvailableReleaseList());
                Assert.Equal(R + "-x86", Release.GetSideInstallationNameFromDownload(R));
                // Only R has a side installation, named with an "-x86" suffix. A release without
                // one gives null.
                Assert.Null(Release.GetSideInstallationNameFromDownload("R-2024-1"));
            }
        }

        [Fact]
        public void LocalReleaseFolderStandsInForTheServerUnlessDisabledForTheMoment()
        {
            using (DownloadServerFixture fixture = new DownloadServerFixture())
            {
                string local = Directory.CreateDirectory(Path.Combine(fixture.InstallPath, "Sync")).FullName;
                // The local folder needs the check file and the public label file. Its label names
                // a release the server does not offer, so the answer shows which source was read.
                File.WriteAllText(Path.Combine(local, Constants.LocalServerCheckFile), "");
                File.WriteAllText(Path.Combine(local, Constants.LabelFilePublic), "R-2030-1");
                Functions.SetZenneliaCuManagement("DownloadLocal", local);
                Functions.SetZenneliaCuManagement("DownloadLocalEnabled", 1);
                Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 0);

                Assert.Equal("R-2030-1", Release.GetNextReleaseNameFromDownload());
                // Disabling the folder for the moment sends the lookup back to the server without
                // clearing DownloadLocal.
                Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 1);
                Assert.Equal(R, Release.GetNextReleaseNameFromDownload());
            }
        }

        [Fact]
        public void UpdateChecksFindTheNextReleaseAndAnUpToDateSelvoTor()
        {
            using (new DownloadServerFixture())
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "InternetCheckStatus"))
            {
                Functions.SetZenneliaCuSettings("InternetCheckStatus", 2);
                // The installed release is set to the older one, so the server's R counts as an
                // available update.
                Functions.SetRegValue(Constants.KeyZenneliaDirectories, "current", RegistryHive.LocalMachine, "R-2024-1");
                UpdateFunctions updates = new UpdateFunctions();
                ReleaseCheckCompletedEventargs release = null;
                FsoCheckCompletedEventArgs fso = null;
                // The count of 2 needs one signal from each check. The 30 s wait makes the test
                // fail instead of hanging when either check never completes.
                using (CountdownEvent done = new CountdownEvent(2))
                {
                    updates.OnFsoCheckCompleted += (sender, e) =>
                    {
                        fso = e;
                        done.Signal();
                    };
                    updates.CheckForNextRelease((sender, e) =>
                    {
                        release = e;
                        done.Signal();
                    });
                    updates.CheckFsnAsync();
                    Assert.True(done.Wait(30000));
                }

                Assert.Equal(ReleaseCheckStatus.UpdateAvailable, release.ReleaseStatus);
                Assert.Equal(R, release.Message);
                Assert.Equal(InstallationStatus.Ok, fso.FSNStatus);
            }
        }

        [Fact]
        public void FailedDownloadKeepsTheOldFileUnlessItIsToBeDeleted()
        {
            using (DownloadServerFixture fixture = new DownloadServerFixture())
            {
                string file = Path.Combine(fixture.InstallPath, "list.txt");
                File.WriteAllText(file, "old");
                string missing = DownloadFunctions.GetDownLoadAddress() + "missing.txt";

                // The third argument decides the old file's fate on a failed download: false keeps
                // it, true deletes it.
                DownloadFunctions.FileDownload(missing, file, false, true);
                Assert.Equal("old", File.ReadAllText(file));
                DownloadFunctions.FileDownload(missing, file, true, true);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void ReleaseZipIsDownloadedAndItsCrcValuesCheckTheInstalledRelease()
        {
            using (DownloadServerFixture fixture = new DownloadServerFixture())
            {
                string zip = InstallRelease(fixture);

                // GetInstalledReleaseName reads the "current" value that InstallRelease set to R.
                Checker checker = new Checker(Release.GetInstalledReleaseName());
                Assert.True(checker.TryCheckValidityForActiveRelease(out Result result));
                Assert.Equal(ValidityResult.Valid, result.ValidityResult);

                // One file is changed and one removed, so each shows its own state, keyed by file
                // name.
                File.AppendAllText(Path.Combine(fixture.ReleaseFolder, "FCC.exe"), "changed");
                File.Delete(Path.Combine(fixture.ReleaseFolder, "ZenneliaPatch.exe"));
                Assert.True(checker.TryCheckValidityForActiveRelease(out result));
                Assert.Equal(ValidityResult.Invalid, result.ValidityResult);
                Assert.Equal(InvalidityState.CrcMismatch, result.InvalidityResults["FCC.exe"]);
                Assert.Equal(InvalidityState.FileMissing, result.InvalidityResults["ZenneliaPatch.exe"]);
                Assert.Contains("ZenneliaPatch.exe", checker.GetInvalidIntegrityCheckMessage(result.InvalidityResults));
            }
        }

        [Fact]
        public void PatchesOfTheServerAreDownloadedCheckedInstalledAndTheirCrcValuesMerged()
        {
            using (DownloadServerFixture fixture = new DownloadServerFixture())
            {
                InstallRelease(fixture);

                // A second run at the end, with the patches already in, must still report Okay.
                Assert.Equal(PatchCheckResult.Okay, Patches.ExecuteInstallation(R, false));

                string fcc = Path.Combine(fixture.ReleaseFolder, "FCC.exe");
                Assert.Equal("4.2024.2.1", FileVersionInfo.GetVersionInfo(fcc).FileVersion);
                Assert.Contains("patch 02", File.ReadAllText(Path.Combine(fixture.ReleaseFolder, "Readme.txt")));
                // The status file names the release and its last patch.
                Assert.Equal(R + "/P2", File.ReadAllText(Release.GetReleaseStatusFile(R, fixture.ReleaseFolder)));
                Assert.Contains("/sendreleaseinformation", File.ReadAllText(fcc + ".log"));
                // The deep check passes only if the patched files' CRC values were merged into the
                // release's values.
                Assert.True(new Checker(R, deep: true).TryCheckValidityForActiveRelease(out Result result));
                Assert.Equal(ValidityResult.Valid, result.ValidityResult);
                Assert.Equal(PatchCheckResult.Okay, Patches.ExecuteInstallation(R, false));
            }
        }

        [Fact]
        public void UnpackedZipIsCheckedAgainstTheZipAndTheZipAgainstItsMd5()
        {
            using (DownloadServerFixture fixture = new DownloadServerFixture())
            {
                string source = Directory.CreateDirectory(Path.Combine(fixture.InstallPath, "src")).FullName;
                File.WriteAllText(Path.Combine(source, "a.txt"), "a");
                string zip = Path.Combine(fixture.InstallPath, "p.zip");
                System.IO.Compression.ZipFile.CreateFromDirectory(source, zip);
                string folder = Path.Combine(fixture.InstallPath, "p");
                System.IO.Compression.ZipFile.ExtractToDirectory(zip, folder);
                Checker checker = new Checker(R, deep: true);

                // With no ".md5" file beside the zip, the hash is not found. A wrong hash is a
                // mismatch, and the right MD5 makes the zip valid.
                Assert.Equal(ValidityResult.HashNotFound, checker.CheckZipValid(zip, folder).ValidityResult);
                File.WriteAllText(zip + ".md5", "0123");
                Assert.Equal(ValidityResult.ZipDoesNotMatchHash, checker.CheckZipValid(zip, folder).ValidityResult);
                File.WriteAllText(zip + ".md5", SelroVo.Helper.HashCheck.GetMd5FromFile(zip));
                Assert.Equal(ValidityResult.Valid, checker.CheckZipValid(zip, folder).ValidityResult);
                // A changed unpacked file makes the result Invalid even though the zip still
                // matches its hash.
                File.WriteAllText(Path.Combine(folder, "a.txt"), "b");
                Assert.Equal(ValidityResult.Invalid, checker.CheckZipValid(zip, folder).ValidityResult);
            }
        }

        /// <summary>
        /// Downloads the release zip as the installation monitor does, puts its files into the
        /// release folder, writes the release's CRC values and makes it the active release.
        /// </summary>
        private static string InstallRelease(DownloadServerFixture fixture)
        {
            string file = Release.GetReleaseWebFileName(R);
            DownloadCompletedEventArgs completed = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The release's web file name serves as both the source and the target name.
                DownloadAsync download = new DownloadAsync(file, file);
                download.Completed += (sender, e) =>
                {
                    completed = e;
                    done.Set();
                };
                download.StartDownload();
                Assert.True(done.Wait(30000));
            }

            Assert.Equal(ActionResult.Okay, completed.Result);
            System.IO.Compression.ZipFile.ExtractToDirectory(completed.Filename, fixture.ReleaseFolder);
            // The CRC values come from the downloaded zip before R is made the active release.
            new Checker(R).WriteCrcValuesByFile(completed.Filename);
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "current", RegistryHive.LocalMachine, R);
            return completed.Filename;
        }
    }
}
