using System;
using System.IO;
using Microsoft.Win32;
using SelroVo;
using SelroVo.IO;
using SelroVo.Registry;
using Zennelia.Tests.SelroVoBase;

namespace Zennelia.Tests.SelroVoNet
{
    /// <summary>
    /// Points the downloads at the download stand-in (stubs/download-server, started by
    /// tests/run.sh) and the installation folder at a new temp folder; puts the settings back
    /// and removes the release's cache folders afterwards.
    /// </summary>
    internal sealed class DownloadServerFixture : IDisposable
    {
        public const string Release = "R-2024-2";

        /// <summary>
        /// Field initializers run before the constructor body, so the snapshots hold the values as
        /// they were before the constructor overwrites them.
        /// </summary>
        private readonly IDisposable[] _snapshots =
        {
            new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "AlternateServer"),
            new RegistrySnapshot(RegistryHive.LocalMachine, Constants.KeyZenneliaDirectories, "InstallPath", "current"),
            new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaManagement, "PatchLastCheck", "PatchesResult", "PatchesMessage",
                                 "PatchesAvailableSince", "PatchPending", "PatchStatus", "FSORequired", "DownloadLocal", "DownloadLocalEnabled",
                                 "DownloadLocalDisabledTemporary", "TempInstallFrom")
        };

        public DownloadServerFixture()
        {
            // The folder name carries a fresh GUID in "N" form (32 hex digits, no hyphens), so no
            // two fixtures share an installation folder.
            InstallPath = Path.Combine(Path.GetTempPath(), "selrovo-net-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(InstallPath);
            Functions.SetRegValue(Constants.KeyZenneliaSettings, "AlternateServer", RegistryHive.CurrentUser, "http://127.0.0.1:8090/");
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "InstallPath", RegistryHive.LocalMachine, InstallPath);
            // Removing these leftover values keeps an earlier run's local download setting from
            // switching the lookups away from AlternateServer.
            Functions.DeleteEntryCU(Constants.KeyZenneliaManagement, "TempInstallFrom");
            Functions.DeleteEntryCU(Constants.KeyZenneliaManagement, "DownloadLocalEnabled");
            // The cache is also cleared at the start, so a release zip left by an earlier run is
            // not reused.
            DeleteCache();
        }

        public string InstallPath { get; }

        public string ReleaseFolder => Path.Combine(InstallPath, Release);

        public void Dispose()
        {
            foreach (IDisposable snapshot in _snapshots)
            {
                snapshot.Dispose();
            }

            DeleteCache();
            // The delete is recursive and takes the release folder and every file a test wrote.
            Directory.Delete(InstallPath, true);
        }

        private static void DeleteCache()
        {
            Directories.DeleteDirectory(Path.Combine(Directories.GetZenneliaCachePath(), Release));
            Files.DeleteFile(Path.Combine(Directories.GetInstallationCacheFolder(), Release + ".zip"));
        }
    }
}
