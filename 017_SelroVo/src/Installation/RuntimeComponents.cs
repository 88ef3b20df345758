using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using SelroVo.Admin;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;

namespace SelroVo.Installation
{
    /// <summary>
    /// The runtime components a release needs (Visual C++, SQL CE, Zennelia base …), listed in
    /// ComponentsDefault.xml of the release folder or, before it is installed, of its server
    /// folder: &lt;component&gt; elements with name, displayname, installobject (the installer in
    /// the server folder ZenneliaAddon), installoptions, uninstallkey (its entry under the
    /// Windows uninstall key), minversion, autoinstall, forceupdate and obsolete.
    /// </summary>
    public class RuntimeComponents
    {
        private readonly string _releaseName;
        private readonly string _releaseFolder;

        public event EventHandler<ComponentCheckProgressEventargs> CheckInstallProgress;

        public event EventHandler<ComponentCheckCompletedEventargs> CheckInstallCompleted;

        public RuntimeComponents(string releaseName, string releaseFolder)
        {
            _releaseName = releaseName;
            _releaseFolder = releaseFolder;
        }

        /// <summary>
        /// Runs the admin program for components whose update is forced.
        /// </summary>
        public static void CheckForRequiredComponentUpdates(string releaseName, string releaseFolder)
        {
            // Without a release name no component check is made.
            if (string.IsNullOrEmpty(releaseName))
            {
                return;
            }

            // Only components with forceupdate that are installed but below MinVersion trigger
            // this. Missing components (Required) do not.
            if (new RuntimeComponents(releaseName, releaseFolder).GetComponentList().Any(c => c.ForceUpdate && c.InstallRequired == InstallState.UpdateRequired))
            {
                Commands.Execute(releaseName, releaseFolder, Command.Installcomponents + " " + Command.Autoexec);
            }
        }

        public static void ReinstallZenneliaBase()
        {
            using (InstallationMonitor monitor = new InstallationMonitor
                                                 {
                                                     ReleaseName = Release.GetInstalledReleaseName(),
                                                     ReleaseFolder = Directories.GetInstalledReleaseFolder(),
                                                     IsAdmin = Commands.IsAdmin,
                                                     Autoexec = true,
                                                     Actionlist = new List<InstallAction> { Release.GetInstallAction(ActionType.ReinstallZenneliaBase) }
                                                 })
            {
                monitor.ShowDialog();
            }
        }

        public string ComponentFilename()
        {
            // The copy in the release folder wins. A null folder gives a bare file name relative
            // to the current directory.
            string inRelease = Path.Combine(_releaseFolder ?? string.Empty, Constants.ComponentsFromWeb);
            if (File.Exists(inRelease))
            {
                return inRelease;
            }

            // Otherwise the list is downloaded into a per-release cache folder. The returned path
            // may not exist, which callers must check.
            string cached = Path.Combine(Directories.GetZenneliaCachePath(), _releaseName, Constants.ComponentsFromWeb);
            DownloadFunctions.FileDownload(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), _releaseName, Constants.ComponentsFromWeb), cached, false, true);
            return cached;
        }

        public List<IComponent> GetComponentList()
        {
            string file = ComponentFilename();
            if (!File.Exists(file))
            {
                return new List<IComponent>();
            }

            try
            {
                // The counter is captured by the lambda. ToList runs it at once, so indexes follow
                // document order 0, 1, 2 …
                int index = 0;
                // Each Component reads the registry in its constructor, so loading the list also
                // checks what is installed.
                return XDocument.Load(file).Descendants("component").Select(e => (IComponent)new Component(e, index++)).ToList();
            }
            catch (Exception ex)
            {
                // A malformed list is logged and treated as empty, so nothing is installed.
                Logging.Default.Error("Component list " + file + ": " + ex.Message);
                return new List<IComponent>();
            }
        }

        /// <summary>
        /// Downloads the installers of the components to install, in the background; with install
        /// they are installed afterwards.
        /// </summary>
        public void CheckDownloads(bool install)
        {
            // Everything below, the events included, runs on a thread-pool thread, so UI handlers
            // must marshal.
            Task.Run(() =>
            {
                foreach (IComponent component in GetComponentList().Where(c => c.InstallRequired != InstallState.NotRequired))
                {
                    ComponentCheckProgressEventargs progress = new ComponentCheckProgressEventargs(component.InstallObject, Properties.Resources.Download + component.Name);
                    Download(component);
                    // Success only means the installer file is now in the cache.
                    progress.Successful = File.Exists(component.GetLocalFile());
                    CheckInstallProgress?.Invoke(this, progress);
                }

                if (install)
                {
                    // On this path DoInstallation raises CheckInstallCompleted, so exactly one
                    // completion event comes either way.
                    DoInstallation(Commands.IsAdmin, false);
                }
                else
                {
                    CheckInstallCompleted?.Invoke(this, new ComponentCheckCompletedEventargs(string.Empty));
                }
            });
        }

        /// <summary>
        /// Installs every component that is missing or too old. Without admin rights the
        /// installers ask for them; autoexec installs without dialogs.
        /// </summary>
        public void DoInstallation(bool isAdmin, bool autoexec)
        {
            int failed = 0;
            // The list is rebuilt and the registry is read again, so components that are up to
            // date by now are skipped.
            foreach (IComponent component in GetComponentList().Where(c => c.InstallRequired != InstallState.NotRequired))
            {
                ComponentCheckProgressEventargs progress = new ComponentCheckProgressEventargs(component.InstallObject, component.DisplayName ?? component.Name);
                CheckInstallProgress?.Invoke(this, progress);
                Download(component);
                string installer = GetInstallFileFromZip(component.GetLocalFile());
                bool msi = string.Equals(Path.GetExtension(installer), ".msi", StringComparison.OrdinalIgnoreCase);
                // An MSI goes through msiexec: /qn without UI under autoexec, /qb with basic
                // progress UI otherwise, then the options. For example: /i "C:\cache\vc\vc.msi"
                // /qb ALLUSERS=1. An .exe gets the options alone.
                string arguments = msi ? "/i \"" + installer + "\" " + (autoexec ? "/qn " : "/qb ") + component.InstallOptions : component.InstallOptions;
                // A missing installer counts as failed without anything being started.
                progress.Successful = File.Exists(installer) && Run(msi ? "msiexec.exe" : installer, arguments, isAdmin);
                if (progress.Successful != true)
                {
                    failed++;
                }
            }

            CheckInstallCompleted?.Invoke(this, new ComponentCheckCompletedEventargs(failed == 0
                ? "Komponenten sind installiert."
                : failed + " Komponente(n) konnten nicht installiert werden."));
        }

        public void UninstallOneComponent(string componentName)
        {
            IComponent component = GetComponentList().FirstOrDefault(c => c.Name == componentName);
            // The uninstall key is passed to msiexec /x as the product. An unknown component or
            // one without a key counts as not uninstalled.
            bool done = component != null && !string.IsNullOrEmpty(component.UninstallKey) &&
                        Run("msiexec.exe", "/x " + component.UninstallKey + " /qb", Commands.IsAdmin);
            CheckInstallCompleted?.Invoke(this, new ComponentCheckCompletedEventargs(componentName + (done ? " wurde deinstalliert." : " konnte nicht deinstalliert werden.")));
        }

        public bool IsSQlCEProviderInstalled(out IComponent runtime)
        {
            // The first component whose name contains "SQLCE", in any case.
            runtime = GetComponentList().FirstOrDefault(c => c.Name.IndexOf("SQLCE", StringComparison.OrdinalIgnoreCase) >= 0);
            return runtime != null && runtime.IsInstalled();
        }

        /// <summary>
        /// A zipped installer is unpacked next to the zip; the installer (.msi or .exe) in it is
        /// returned. Any other file is the installer itself.
        /// </summary>
        public string GetInstallFileFromZip(string zipFile)
        {
            // A file that is not a zip, or a missing one, is returned unchanged as the installer.
            if (!string.Equals(Path.GetExtension(zipFile), ".zip", StringComparison.OrdinalIgnoreCase) || !File.Exists(zipFile))
            {
                return zipFile;
            }

            string folder = Path.Combine(Path.GetDirectoryName(zipFile), Path.GetFileNameWithoutExtension(zipFile));
            // The earlier extraction is removed first, because ExtractToDirectory throws on files
            // that already exist. "C:\cache\vc.zip" unpacks to "C:\cache\vc".
            Directories.DeleteDirectory(folder);
            System.IO.Compression.ZipFile.ExtractToDirectory(zipFile, folder);
            // The first .msi or .exe found at any depth is used. Without one, the zip path comes
            // back.
            return Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)
                            .FirstOrDefault(f => f.EndsWith(".msi", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? zipFile;
        }

        private static void Download(IComponent component)
        {
            // A file already in the cache is reused without downloading it again.
            if (!File.Exists(component.GetLocalFile()))
            {
                DownloadFunctions.FileDownload(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), Constants.WebFolderZenneliaAddon, component.InstallObject), component.GetLocalFile());
            }
        }

        private static bool Run(string fileName, string arguments, bool isAdmin)
        {
            try
            {
                // Without admin rights the installer is started through the shell with the "runas"
                // verb, which needs UseShellExecute, so Windows asks for elevation. Admins start
                // it directly.
                ProcessStartInfo info = new ProcessStartInfo(fileName, arguments) { UseShellExecute = !isAdmin };
                if (!isAdmin)
                {
                    info.Verb = "runas";
                }

                using (Process process = Process.Start(info))
                {
                    // The wait has no timeout, so a hanging installer blocks the caller.
                    process.WaitForExit();
                    // 3010: installed, restart required
                    return process.ExitCode == 0 || process.ExitCode == 3010;
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Error(fileName + " " + arguments + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A component of the list; installed when its uninstall entry shows at least MinVersion.
        /// </summary>
        private class Component : IComponent
        {
            /// <summary>
            /// The key is read under HKLM in both the 64-bit and the 32-bit registry view.
            /// </summary>
            private const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

            public Component(XElement element, int index)
            {
                // This gives the trimmed element text, or null when the element is absent.
                string Value(string name) => element.Element(name)?.Value.Trim();
                InternalIndex = index;
                Name = Value("name");
                DisplayName = Value("displayname") ?? Name;
                InstallObject = Value("installobject");
                InstallOptions = Value("installoptions") ?? string.Empty;
                UninstallKey = Value("uninstallkey");
                // A missing or unparsable minversion gives null, and then any installed version is
                // enough.
                MinVersion = Version.TryParse(Value("minversion"), out Version version) ? version : null;
                // autoinstall defaults to true unless it is exactly "false". forceupdate and
                // obsolete are set only by exactly "true", compared case-sensitively.
                AutoInstall = Value("autoinstall") != "false";
                ForceUpdate = Value("forceupdate") == "true";
                Obsolete = Value("obsolete") == "true";
                Version installed = GetLatestInstalledVersion();
                // Obsolete is never required, no uninstall entry means Required, and a version
                // below MinVersion means UpdateRequired.
                InstallRequired = Obsolete ? InstallState.NotRequired
                                  : installed == null ? InstallState.Required
                                  : OlderVersionInstalled() ? InstallState.UpdateRequired : InstallState.NotRequired;
            }

            public int EstimatedTime { get; set; }
            public string InstallationAdapterOption { get; set; }
            public string UninstallKey { get; set; }
            public bool Obsolete { get; set; }
            public string InstallOptions { get; set; }
            public int InternalIndex { get; set; }
            public int TypeIndex { get; set; }
            public int InstallRequired { get; set; }
            public string InstallCondition { get; set; }
            public string Installkey { get; set; }
            public string InstallObject { get; set; }
            public string Name { get; set; }
            public string Framework { get; set; }
            public bool ForceUpdate { get; set; }
            public Version MinVersion { get; set; }
            public string DisplayName { get; set; }
            public bool AutoInstall { get; set; }

            public string GetLocalFile()
            {
                return Path.Combine(Directories.GetZenneliaCachePath(), InstallObject);
            }

            public bool IsInstalled()
            {
                // Installed means an uninstall entry was found and its version is not below
                // MinVersion.
                return GetLatestInstalledVersion() != null && !OlderVersionInstalled();
            }

            public bool OlderVersionInstalled()
            {
                Version installed = GetLatestInstalledVersion();
                // Without a MinVersion an installed version is never too old.
                return installed != null && MinVersion != null && installed < MinVersion;
            }

            public Version GetLatestInstalledVersion()
            {
                // Without an uninstall key a component is never found, so it stays Required unless
                // it is obsolete.
                if (string.IsNullOrEmpty(UninstallKey))
                {
                    return null;
                }

                Version latest = null;
                // 32-bit and 64-bit installers register in different views, so both are read and
                // the higher version wins.
                foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
                {
                    try
                    {
                        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                        using (RegistryKey key = baseKey.OpenSubKey(UninstallKeyPath + "\\" + UninstallKey))
                        {
                            // A DisplayVersion that does not parse as a Version, such as text with
                            // a suffix, is ignored; "14.38.33130" parses.
                            if (Version.TryParse(key?.GetValue("DisplayVersion")?.ToString(), out Version version) && (latest == null || version > latest))
                            {
                                latest = version;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one view is logged and the other view is still read.
                        Logging.Default.Warning("Uninstall entry " + UninstallKey + ": " + ex.Message);
                    }
                }

                return latest;
            }
        }
    }
}
