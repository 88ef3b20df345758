using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using SelroVo.IO;
using SelroVo.Logging;

namespace SelroVo.Helper
{
    /// <summary>
    /// Grants modify rights on the product's folders and files (Windows ACLs). Where ACLs are not
    /// supported (Mono on Unix) the failure is only logged.
    /// </summary>
    public static class AccessRights
    {
        /// <summary>
        /// Grants the user (all local users when null) modify rights; with recursive a folder's
        /// rule is inherited by everything below it.
        /// </summary>
        public static void Apply(string path, string user, bool recursive)
        {
            try
            {
                IdentityReference identity = string.IsNullOrEmpty(user)
                    ? (IdentityReference)new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null)
                    : new NTAccount(user);

                if (Directory.Exists(path))
                {
                    InheritanceFlags inheritance = recursive
                        ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit
                        : InheritanceFlags.None;
                    DirectorySecurity security = Directory.GetAccessControl(path);
                    security.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.Modify, inheritance, PropagationFlags.None, AccessControlType.Allow));
                    Directory.SetAccessControl(path, security);
                }
                else if (File.Exists(path))
                {
                    FileSecurity security = File.GetAccessControl(path);
                    security.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.Modify, AccessControlType.Allow));
                    File.SetAccessControl(path, security);
                }
            }
            catch (Exception ex)
            {
                Default.Warning("AccessRights " + path + ": " + ex.Message);
            }
        }

        public static void ApplyToAllFoldersAndFiles(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            Apply(path, null, true);
        }

        /// <summary>
        /// The data root and the shared cache.
        /// </summary>
        public static void ApplyToAllZenneliaFiles()
        {
            ApplyToAllFoldersAndFiles(Settings.GetZenneliaRootPathLm());
            ApplyToAllFoldersAndFiles(Directories.GetZenneliaCachePath());
        }
    }
}
