using System;
using System.IO;

namespace SelroVo.Helper
{
    public static class Proxy
    {
        /// <summary>
        /// Download proxy password of the machine settings, decrypted when stored coded.
        /// </summary>
        public static string GetPassword()
        {
            return Zennelia.Common.Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Constants.RegItemDownloadProxyPassword);
        }

        /// <summary>
        /// UNC paths and paths on network drives.
        /// </summary>
        public static bool PathIsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (path.StartsWith(@"\\") || path.StartsWith("//"))
            {
                return true;
            }

            try
            {
                return new DriveInfo(Path.GetPathRoot(path)).DriveType == DriveType.Network;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
