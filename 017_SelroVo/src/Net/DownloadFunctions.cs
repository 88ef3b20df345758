using System;
using System.IO;
using System.Net;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Registry;

namespace SelroVo.Net
{
    /// <summary>
    /// Downloads from the product's download server, or from a local copy of its release folder
    /// that stands in for it: a USB stick (Management TempInstallFrom) or the local download
    /// folder (Management DownloadLocal, see LocalServer).
    /// </summary>
    public static class DownloadFunctions
    {
        public enum DownLoadBasePath
        {
            /// <summary>
            /// The folder of the release files.
            /// </summary>
            None,

            /// <summary>
            /// The folder above it, with the documents.
            /// </summary>
            Release
        }

        private const string FileLicenceServerList = "LicenceServer.txt";
        private const string FolderZenneliaData = "ZenneliaData";

        /// <summary>
        /// The web client of the running asynchronous download, so that it can be cancelled.
        /// </summary>
        public static WebClient CurrentWebClient { get; internal set; }

        /// <summary>
        /// The base address, ending with '/'. With useLocal a local copy of the release folder
        /// replaces the server for None.
        /// </summary>
        public static string GetDownLoadAddress(DownLoadBasePath basePath = DownLoadBasePath.None, bool useLocal = true)
        {
            if (basePath == DownLoadBasePath.None && useLocal)
            {
                string local = GetLocalReleaseFolder();
                if (!string.IsNullOrEmpty(local))
                {
                    return local.TrimEnd('/', '\\') + "/";
                }
            }

            return AlternateServer.Resolve(basePath == DownLoadBasePath.Release ? Constants.WebAddressReleaseBase : Constants.WebAddressRelease);
        }

        /// <summary>
        /// Folder of the SelvoTor setup and its version files.
        /// </summary>
        public static string GetDownloadAddressFsn()
        {
            return GetDownLoadAddress() + "FSN/";
        }

        /// <summary>
        /// Switches the local download folder off when it no longer holds a release copy.
        /// </summary>
        public static void CheckLocalDownloadSettings()
        {
            if (LocalServer.IsEnabled() && !LocalServer.IsAllowed(Functions.GetZenneliaCuManagement(Constants.RegItemDownloadLocal), false))
            {
                Logging.Default.Warning("Local download folder is not usable, downloads come from the server.");
                Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocalEnabled, 0);
            }
        }

        /// <summary>
        /// Downloads the file (or copies it from a local folder). The local file is replaced only
        /// by a complete download; with deleteExisting an old one is removed first, so none is
        /// left when the download fails. Silent logs a failure as information only.
        /// </summary>
        public static void FileDownload(string url, string localFile, bool deleteExisting = false, bool silent = false)
        {
            string partFile = localFile + ".part";
            try
            {
                Directories.CreateDirectory(Path.GetDirectoryName(localFile));
                if (deleteExisting)
                {
                    Files.DeleteFile(localFile);
                }

                Uri uri = new Uri(AlternateServer.Resolve(url));
                if (uri.IsFile)
                {
                    File.Copy(uri.LocalPath, partFile, true);
                }
                else
                {
                    using (WebClient client = CreateWebClient())
                    {
                        client.DownloadFile(uri, partFile);
                    }
                }

                File.Copy(partFile, localFile, true);
                File.Delete(partFile);
            }
            catch (Exception ex)
            {
                Files.DeleteFile(partFile);
                string message = "Download " + url + ": " + ex.Message;
                if (silent)
                {
                    Logging.Default.Info(message);
                }
                else
                {
                    Logging.Default.Warning(message);
                }
            }
        }

        public static bool DownloadExists(string url)
        {
            try
            {
                Uri uri = new Uri(AlternateServer.Resolve(url));
                if (uri.IsFile)
                {
                    return File.Exists(uri.LocalPath);
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "HEAD";
                request.Timeout = 10000;
                IWebProxy proxy = GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return (int)response.StatusCode < 400;
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Info("DownloadExists " + url + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the release label of the download server can be had.
        /// </summary>
        public static bool IsServerReachable()
        {
            return DownloadExists(GetDownLoadAddress(DownLoadBasePath.None, false) + Constants.LabelFilePublic);
        }

        /// <summary>
        /// Fetches the list of licence servers; an older list stays when that fails.
        /// </summary>
        public static void DownloadLicenseServerList()
        {
            FileDownload(Constants.WebAddressLicense + FileLicenceServerList, Zennelia.Environment.GetLicenceServerFile(), false, true);
        }

        /// <summary>
        /// Downloads the demo projects (as project folders with folders) and unpacks them into a
        /// sub-folder of the folder. Without ui it waits until done.
        /// </summary>
        public static void DownloadDemoProjects(string folder, DownloadUnpackNoUI ui = null, bool folders = false)
        {
            string url = Common.WebAddressCombine(GetDownLoadAddress(), FolderZenneliaData, folders ? "DemoProjectsFolders.zip" : "DemoProjects.zip");
            (ui ?? new DownloadUnpackNoUI(null)).Start(url, folder, ui != null);
        }

        internal static WebClient CreateWebClient()
        {
            WebClient client = new WebClient();
            IWebProxy proxy = GetProxy();
            if (proxy != null)
            {
                client.Proxy = proxy;
            }

            return client;
        }

        /// <summary>
        /// The download proxy of the machine settings; null uses the system's.
        /// </summary>
        private static IWebProxy GetProxy()
        {
            string address = Zennelia.Common.Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Constants.RegItemDownloadProxy);
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            WebProxy proxy = new WebProxy(address, true);
            string user = Zennelia.Common.Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Constants.RegItemDownloadProxyUserName);
            if (!string.IsNullOrEmpty(user))
            {
                proxy.Credentials = new NetworkCredential(user, Proxy.GetPassword());
            }

            return proxy;
        }

        private static string GetLocalReleaseFolder()
        {
            string stick = Functions.GetZenneliaCuManagement(Constants.RegItemTempInstallFrom);
            if (!string.IsNullOrEmpty(stick) && Directory.Exists(stick))
            {
                return stick;
            }

            string local = Functions.GetZenneliaCuManagement(Constants.RegItemDownloadLocal);
            bool enabled = LocalServer.IsEnabled() && Functions.GetZenneliaCuManagementInt(Constants.RegItemDownloadLocalDisabledTemporary) == 0;
            return enabled && LocalServer.IsAllowed(local, false) ? local : null;
        }
    }
}
