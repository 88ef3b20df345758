/*
 * Lists the stages, progress updates and errors of a file sync.
 */
namespace Zennelia.InstallSync
{
  public enum SyncProgress
  {
    /// <summary>
    /// Declared first, so FileNotFound is the enum's default value 0.
    /// </summary>
    FileNotFound,
    SyncStarted,
    SyncCompleted,
    ErrorGettingFilesList,
    SkipDownload,
    DownloadInstallation,
    DownloadPatches,
    DownloadFsoSetup,
    DownloadAddons,
    DownloadProgress,
    DownloadProgressMultiple,
    Md5MissMatch,
    DownloadSideInstallationFiles
  }
}
