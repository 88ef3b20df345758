using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo.Helper;
using SelroVo.Logging;
using SelroVo.Registry;

namespace SelroVo.IO
{
    /// <summary>
    /// Folders of the installation: releases under the HKLM InstallPath, the shared cache in
    /// Zennelia2010 under the common application data folder, the user's folders from HKCU.
    /// </summary>
    public static class Directories
    {
        private const string FolderInstallationCache = "Installation";

        public static string GetInstallationPath()
        {
            return Functions.GetZenneliaLmDirectories(Constants.RegItemInstall);
        }

        public static string GetInstallationFolder(string release)
        {
            return Path.Combine(GetInstallationPath(), release);
        }

        /// <summary>
        /// Folder of the active release (HKLM "current"); "" when no release is active.
        /// </summary>
        public static string GetInstalledReleaseFolder()
        {
            string release = Functions.GetZenneliaLmDirectories(Constants.RegItemCurrentInstallation);
            return string.IsNullOrEmpty(release) ? string.Empty : GetInstallationFolder(release);
        }

        /// <summary>
        /// Holds Connections.XML, the protocol, patch folders per release and downloaded setups.
        /// </summary>
        public static string GetZenneliaCachePath()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Zennelia2010");
        }

        /// <summary>
        /// Downloaded release zips lie in the installation cache, each release unpacks into its
        /// own sub-folder; the folder is created when missing.
        /// </summary>
        public static string GetInstallationCacheFolder(string release = null)
        {
            string folder = Path.Combine(GetZenneliaCachePath(), FolderInstallationCache);
            if (!string.IsNullOrEmpty(release))
            {
                folder = Path.Combine(folder, release);
            }

            CreateDirectory(folder);
            return folder;
        }

        public static string GetInstallationCacheDownloadFolder()
        {
            return GetInstallationCacheFolder();
        }

        /// <summary>
        /// The user's temp folder (HKCU TmpPath), else the system's.
        /// </summary>
        public static string GetTempPath()
        {
            string path = Settings.GetZenneliaTempPathCu();
            if (string.IsNullOrEmpty(path))
            {
                return Path.GetTempPath();
            }

            CreateDirectory(path);
            return path;
        }

        public static float GetDirectorySizeInGB(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return 0;
                }

                long size = new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                return size / (1024f * 1024f * 1024f);
            }
            catch (Exception ex)
            {
                Default.Warning("GetDirectorySizeInGB " + path + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Empties the cache but keeps the connection list, the licence server list and the
        /// protocol.
        /// </summary>
        public static void ClearZenneliaCacheFolder()
        {
            string cache = GetZenneliaCachePath();
            string[] keep = { Settings.FileNameConnectionlistXML, Path.GetFileName(Zennelia.Environment.GetLicenceServerFile()), ".logs" };
            ClearFolder(cache, keep);
        }

        /// <summary>
        /// Empties the user's temp folder once no program runs from the release; false when the
        /// user cancels or no temp folder is set.
        /// </summary>
        public static bool ClearZenneliaTempFolder(Control owner)
        {
            string temp = Settings.GetZenneliaTempPathCu();
            if (string.IsNullOrEmpty(temp) || !CheckProcess.CheckAllClosed(owner))
            {
                return false;
            }

            ClearFolder(temp, new string[0]);
            return true;
        }

        private static void ClearFolder(string folder, string[] keep)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (string entry in Directory.GetFileSystemEntries(folder))
            {
                if (keep.Any(k => string.Equals(k, Path.GetFileName(entry), StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // Files in use stay; the rest is deleted.
                if (Directory.Exists(entry))
                {
                    DeleteDirectory(entry);
                }
                else
                {
                    Files.DeleteFile(entry);
                }
            }
        }

        public static void CreateDirectory(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                Default.Error("CreateDirectory " + path + ": " + ex.Message);
            }
        }

        public static void DeleteDirectory(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Default.Error("DeleteDirectory " + path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Folder ZENNELIA under the user's local application data.
        /// </summary>
        public static void CreateLocalApplicationFolder()
        {
            CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ZENNELIA"));
        }

        /// <summary>
        /// Working folders must lie on a fixed drive.
        /// </summary>
        public static bool IsValidWorkdingDir(string path)
        {
            return !string.IsNullOrEmpty(path) && Settings.CheckPathType(path) == DriveType.Fixed;
        }

        public static void SetAccessRightsToFolderAndFiles(string path)
        {
            AccessRights.ApplyToAllFoldersAndFiles(path);
        }

        /// <summary>
        /// First-start values of the current user: layout, user and temp folders (default
        /// root\User and root\Tmp) and the languages; the folders are created.
        /// </summary>
        public static void SetUserDefaults(string root, string layout, int languageId, string user = "", string temp = "")
        {
            if (string.IsNullOrEmpty(user))
            {
                user = Path.Combine(root, Constants.FolderUser);
            }

            if (string.IsNullOrEmpty(temp))
            {
                temp = Path.Combine(root, Constants.FolderTemp);
            }

            Functions.SetZenneliaCuDirectories(Constants.RegItemLayoutPath, layout);
            Functions.SetZenneliaCuDirectories(Constants.RegItemUserPath, user);
            Functions.SetZenneliaCuDirectories(Constants.RegItemTempPath, temp);
            Functions.SetZenneliaCuSettings(Constants.RegItemLanguageUI, languageId);
            Functions.SetZenneliaCuSettings(Constants.RegItemLanguageOut, languageId);
            Functions.SetZenneliaCuSettings(Constants.RegItemLanguageAdmin, languageId);
            CreateDirectory(layout);
            CreateDirectory(user);
            CreateDirectory(temp);
        }
    }
}
