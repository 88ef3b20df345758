using System;
using System.IO;

namespace Zennelia;

/// <summary>
/// Folders and settings of the installed product, read from the registry key
/// Globals\Directories. A missing value gives "" (empty registry = first start).
/// </summary>
public static class Environment
{
    /// <summary>
    /// LCID of English, the default UI language of the programs.
    /// </summary>
    public const int EnglishLanguage = 1033;

    /// <summary>
    /// Folder that holds the release folders (HKLM).
    /// </summary>
    public static string InstallPath => GetDirectory("InstallPath", false);

    /// <summary>
    /// Folder of the active release: InstallPath combined with the release name stored as "current".
    /// </summary>
    public static string ReleasePath => Path.Combine(InstallPath, ReleaseName);

    public static string RootPath => GetDirectory("RootPath", false);

    public static string DataPath => Path.Combine(RootPath, "FBData");

    /// <summary>
    /// Folder of the program files (HKLM); the running program's folder when not set.
    /// </summary>
    public static string ExePath
    {
        get
        {
            var path = GetDirectory("ExePath", false);
            return path.Length > 0 ? path : AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    public static string BasePath => GetDirectory("BasePath", true);

    public static string UserPathCU => GetDirectory("UserPath", true);

    public static string TmpPath => GetDirectory("TmpPath", true);

    /// <summary>
    /// True when the system licence includes the software maintenance contract (SSV).
    /// </summary>
    public static bool IsSSV => Zennelia.Security.LicenseData.Instance.IsSSV;

    /// <summary>
    /// Name and date of the active release.
    /// </summary>
    public static CreateInfo CreateInfo
    {
        get
        {
            var releasePath = ReleasePath;
            return new CreateInfo
            {
                VersionWithPatch = ReleaseName,
                ReleaseDateTime = ReleaseName.Length > 0 && Directory.Exists(releasePath) ? Directory.GetCreationTime(releasePath) : DateTime.MinValue
            };
        }
    }

    /// <summary>
    /// File with the licence servers, one "name,enabled" per line.
    /// </summary>
    public static string GetLicenceServerFile()
    {
        return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Zennelia2010", "LicenceServer.txt");
    }

    private static string ReleaseName => GetDirectory("current", false);

    /// <summary>
    /// Directories value; HKCU first when currentUser, HKLM always as fallback.
    /// </summary>
    private static string GetDirectory(string name, bool currentUser)
    {
        return Convert.ToString(Zennelia.Common.Registry.GetValue(Zennelia.Common.Registry.KeyDirectories, name, currentUser, true));
    }
}

/// <summary>
/// Release label (e.g. "R-2024-1") and its date.
/// </summary>
public class CreateInfo
{
    public string VersionWithPatch { get; set; }

    public DateTime ReleaseDateTime { get; set; }
}
