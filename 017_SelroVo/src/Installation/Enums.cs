/*
 * Status values for installing packages, for checking and preparing patches, and for whether
 * patches still need installing.
 */
namespace SelroVo.Installation
{
    public enum InstallationStatus
    {
        Ok,
        MsiNotFound,
        UpdateRequired,
        UpdateRejected,
        InstallationRequired,
        ErrorMessage
    }

    /// <summary>
    /// Okay is the first member, so a default PatchCheckResult reads as success rather than
    /// PatchCheckNotDone.
    /// </summary>
    public enum PatchCheckResult
    {
        Okay,
        ActiveReleaseDoesNotMatchCurrentRelease,
        PatchCheckNotDone,
        PatchesPreparedForInstallation,
        DestinationFolderLocked,
        DestinationFolderWriteAccessDenied,
        PatchCopyFailed,
        PatchesInCompleteFilesMissing,
        ZenneliaInstallationNotFound,
    }

    public enum PatchInstallStatus
    {
        NothingToDo,
        InstallPatchesByUser
    }
}
