using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using SelroVo.Registry;

namespace SelroVo.Installation
{
    /// <summary>
    /// Registers the assemblies of a release folder for COM with regasm, or with RegOption false
    /// unregisters them, in the background. The number of failed registrations goes to HKLM
    /// Management RegisterFailed.
    /// </summary>
    public class RegisterRelease
    {
        private readonly string _releaseName;
        private readonly RegisterProgressEventHandler _progress;
        private readonly RegisterCompletedEventHandler _completed;
        private readonly PostRegisterHandler _post;
        private readonly PreRegisterHandler _pre;
        private readonly bool _autoexec;

        public RegisterRelease(string releaseName, string releaseFolder, RegisterProgressEventHandler progress, RegisterCompletedEventHandler completed,
                               PostRegisterHandler post, PreRegisterHandler pre, bool autoexec)
        {
            _releaseName = releaseName;
            ReleaseFolder = releaseFolder;
            _progress = progress;
            _completed = completed;
            _post = post;
            _pre = pre;
            _autoexec = autoexec;
        }

        /// <summary>
        /// Set before DoRegister; it is read on the worker thread. true registers, false
        /// unregisters.
        /// </summary>
        public bool RegOption { private get; set; } = true;

        public string ReleaseFolder { get; }

        /// <summary>
        /// A side installation is the x86 build and is registered with the 32-bit regasm.
        /// </summary>
        public void DoRegister(bool isAdmin, bool sideInstallation = false)
        {
            // Nothing is returned. _completed fires once in every case, on a worker thread.
            Task.Run(() => Register(isAdmin, sideInstallation));
        }

        /// <summary>
        /// Makes the release the active one (HKLM Directories current), a given side installation
        /// folder the active x86 one.
        /// </summary>
        public void ActivateRelease(string sideInstallationFolder)
        {
            // The release name is stored, not its folder.
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, Constants.RegItemCurrentInstallation, RegistryHive.LocalMachine, _releaseName);
            if (!string.IsNullOrEmpty(sideInstallationFolder))
            {
                Functions.SetRegValue(Constants.KeyZenneliaDirectories, Constants.RegItemCurrentx86Installation, RegistryHive.LocalMachine, sideInstallationFolder);
            }
        }

        private void Register(bool isAdmin, bool sideInstallation)
        {
            try
            {
                if (!isAdmin)
                {
                    // Without admin rights this only warns. regasm still runs, and its failures
                    // are counted.
                    Logging.Default.Warning("Registration without admin rights: " + ReleaseFolder);
                }

                if (RegOption)
                {
                    // The pre-handler runs only when registering; the post-handler runs both ways.
                    _pre?.Invoke(new PreRegisterEventargs(this));
                }

                // Only *.dll files directly in the folder are used. Files that are not .NET
                // assemblies are skipped. A missing folder gives none, and with RegOption the
                // count 0 is still written.
                string[] assemblies = Directory.Exists(ReleaseFolder) ? Directory.GetFiles(ReleaseFolder, "*.dll").Where(IsAssembly).ToArray() : new string[0];
                int failed = 0;
                for (int i = 0; i < assemblies.Length; i++)
                {
                    // Inside the loop Length is at least 1, so there is no division by zero.
                    _progress?.Invoke(this, new RegisterProgressEventargs((i + 1) * 100 / assemblies.Length, Path.GetFileName(assemblies[i])));
                    if (!RunRegAsm(assemblies[i], sideInstallation))
                    {
                        failed++;
                    }
                }

                // Unregistering leaves the previous count in place.
                if (RegOption)
                {
                    Functions.SetRegValue(Constants.KeyZenneliaManagement, Constants.RegItemRegisterFailed, RegistryHive.LocalMachine, failed);
                }

                // Not called when an exception ended the run.
                _post?.Invoke(new PostRegisterEventargs(this));
            }
            catch (Exception ex)
            {
                Logging.Default.Error(ex);
            }
            finally
            {
                _completed?.Invoke();
            }
        }

        private bool RunRegAsm(string assembly, bool x86)
        {
            string regAsm = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), Constants.AssemblyToolRegAsm);
            if (x86)
            {
                // The 32-bit regasm lies in the Framework folder beside Framework64. A path
                // without Framework64 stays as it is.
                regAsm = regAsm.Replace("Framework64", "Framework");
            }

            string arguments = (RegOption ? "/codebase" : "/u") + " \"" + assembly + "\"" + (_autoexec ? " /silent" : "");
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(regAsm, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    // This waits without a timeout, and only exit code 0 counts as success.
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Error(Constants.AssemblyToolRegAsm + " " + arguments + ": " + ex.Message);
                return false;
            }
        }

        private static bool IsAssembly(string file)
        {
            try
            {
                // Native DLLs throw here and are left out.
                AssemblyName.GetAssemblyName(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
