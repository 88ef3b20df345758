/*
 * Numbers each installer step that can be reported as progress, from patch checks through
 * downloading, unpacking, copying and registering releases, help files and side installations.
 * Every member has an explicit value, so the numbers stay fixed if members are reordered and can
 * be stored or passed as plain integers.
 */
namespace SelroVo
{
    /// <summary>
    /// <para>Liste aller bekannten Fortschrittsmeldungen</para>
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Zero is the default of an uninitialised ActionType, so a fresh value reads as no step.
        /// </summary>
        None = 0,
        PatchCheck = 1,
        CheckRelease = 2,
        PatchInstallation = 3,
        DownloadRelease = 4,
        UnpackRelease = 5,
        CopyRelease = 6,
        RegisterRelease = 7,
        DownloadGermanHelp = 8,
        DownloadEnglishHelp = 9,
        UnpackGermanHelp = 10,
        UnpackEnglishHelp = 11,
        PrepareComponents = 12,
        InstallComponents = 13,
        CheckDatabases = 14,
        UnregisterActiveRelease = 15,
        ClearReleaseCacheFolder = 16,
        CopyHelpFiles = 17,
        AddBetaSideInstallation = 18,
        DownloadGermanHelpFull = 19,
        DownloadEnglishHelpFull = 20,
        UnpackGermanHelpFull = 21,
        UnpackEnglishHelpFull = 22,
        ReinstallZenneliaBase = 23,
        SetHklm = 24,
        DownloadReleaseSideInstallation = 25,
        UnpackReleaseSideInstallation = 26,
        CopyReleaseSideInstallation = 27,
        AddSideInstallation = 28,
        UnregisterActiveReleaseSideInstallation = 29,
        RegisterReleaseSideInstallation = 30,
        InstallDcFoundation = 31,
        InstallDcSoil = 32,
        DownloadDcFoundation = 33,
        DownloadDcSoil = 34,
        ActivateSideReleaseAsRelease = 35,
    }
}
