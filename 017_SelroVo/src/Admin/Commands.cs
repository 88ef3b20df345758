using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo.Dialogs;
using SelroVo.Enums;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Logging;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Registry;

namespace SelroVo.Admin
{
    /// <summary>
    /// Starts the admin program with its switches and, inside the admin program, carries them out.
    /// The admin program's exit code is an AdminCommandResult.
    /// </summary>
    public static class Commands
    {
        private const string AdminProgramName = "ElteVex.exe";
        private const string ActionlistFileName = "ZenneliaActionlistForAdmin.txt";
        private const string HklmValuesFileName = "ZenneliaHklmValues.txt";
        private const string HklmValuesFileNameSideInstallation = "ZenneliaHklmValuesSideInstallation.txt";
        private const string ZenneliaPdfPrinter = "ZenneliaPDF";
        private const string SyncServiceName = "ZenneliaSyncService";

        /// <summary>
        /// True inside the admin program, set by ExecuteCommandLineArgs.
        /// </summary>
        public static bool IsAdmin { get; set; }

        /// <summary>
        /// Carries out the switches of the admin program in the order given, after reading the
        /// modifiers (-release, -folder, ...) wherever they stand. The result is the first one that
        /// is not Successful; no command at all gives NotExecuted, an unknown switch Unsuccessful.
        /// </summary>
        public static int ExecuteCommandLineArgs(string[] args)
        {
            // Set before any command runs, so code called by the commands sees the admin context.
            IsAdmin = true;
            Default.Info("Admin commands: " + string.Join(" ", args));

            string release = null;
            string folder = null;
            string sideRelease = null;
            string sideFolder = null;
            bool autoexec = false;
            bool readPrevious = false;
            List<KeyValuePair<string, string[]>> commands = new List<KeyValuePair<string, string[]>>();

            // A single pass over the switches. Modifiers only set values, so -release may follow
            // the commands it applies to; the commands are collected and run afterwards in the
            // order given.
            for (int i = 0; i < args.Length; i++)
            {
                // Switches match regardless of case; values keep their case because NextValue
                // reads args, not arg.
                string arg = args[i].ToLowerInvariant();
                switch (arg)
                {
                    // Modifiers given twice: the last value wins.
                    case Command.ReleaseCommand:
                        release = NextValue(args, ref i);
                        break;
                    case Command.Folder:
                        folder = NextValue(args, ref i);
                        break;
                    case Command.ReleaseCommandSideInstallation:
                        sideRelease = NextValue(args, ref i);
                        break;
                    case Command.FolderSideInstallation:
                        sideFolder = NextValue(args, ref i);
                        break;
                    // Flags apply to every command, wherever they stand.
                    case Command.Autoexec:
                        autoexec = true;
                        break;
                    case Command.Readpreviousinstallationprogress:
                        readPrevious = true;
                        break;
                    case Command.Actionlist:
                    case Command.Deletefile:
                    case Constants.CommandSyncService:
                        // A missing value is stored as null and fails only when its command runs.
                        // The following switch is not swallowed.
                        commands.Add(new KeyValuePair<string, string[]>(arg, new[] { NextValue(args, ref i) }));
                        break;
                    case Constants.WindowsDefenderExclusion:
                        // Two values in a row, e.g. "-x a b" gives {a, b} and "-x a -y" gives {a,
                        // null}.
                        commands.Add(new KeyValuePair<string, string[]>(arg, new[] { NextValue(args, ref i), NextValue(args, ref i) }));
                        break;
                    // These take no value. A value written after one of them is read as an unknown
                    // switch and fails the whole call.
                    case Command.Register:
                    case Command.RegisterSideRelease:
                    case Command.Reinstallfrilobase:
                    case Command.Patch:
                    case Command.Copy:
                    case Command.Installcomponents:
                    case Command.UninstallCommand:
                    case Command.Uninstallfrilo:
                    case Command.Uninstallprograms:
                    case Command.InstallDcFoundation:
                    case Command.InstallDcSoil:
                    case Constants.CommandProxy:
                    case Constants.CommandHKLM:
                    case Constants.CommandInstallEdoc:
                    case Constants.CommandInstallZenneliaPDF:
                    case Constants.CommandCheckZenneliaPDF:
                    case Constants.CommandAddZenneliaPDF:
                    case Constants.CommandRemoveZenneliaPDF:
                    case Constants.CommandSetWindowsServiceCreds:
                        commands.Add(new KeyValuePair<string, string[]>(arg, new string[0]));
                        break;
                    default:
                        // An unknown switch stops before anything runs, so no part of the list is
                        // carried out.
                        Default.Warning("Unknown admin command: " + args[i]);
                        return (int)AdminCommandResult.Unsuccessful;
                }
            }

            // Only modifiers, or no switches at all: NotExecuted, which is kept apart from a
            // failure.
            if (commands.Count == 0)
            {
                return (int)AdminCommandResult.NotExecuted;
            }

            // Without a named release the commands act on the installed one.
            if (string.IsNullOrEmpty(release))
            {
                release = Release.GetInstalledReleaseName();
                // The installed folder is used only when no release was named; a given -folder
                // still takes precedence.
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Directories.GetInstalledReleaseFolder();
                }
            }

            // A named release without -folder gets its default installation folder.
            if (string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(release))
            {
                folder = Directories.GetInstallationFolder(release);
            }

            if (string.IsNullOrEmpty(sideFolder) && !string.IsNullOrEmpty(sideRelease))
            {
                sideFolder = Directories.GetInstallationFolder(sideRelease);
            }

            AdminCommandResult result = AdminCommandResult.Successful;
            foreach (KeyValuePair<string, string[]> command in commands)
            {
                AdminCommandResult commandResult;
                // An exception fails only this command; the later commands still run.
                try
                {
                    commandResult = ExecuteCommand(command.Key, command.Value, release, folder, sideRelease, sideFolder, autoexec, readPrevious);
                }
                catch (Exception e)
                {
                    Default.Error(e);
                    commandResult = AdminCommandResult.Unsuccessful;
                }

                Default.Info($"Admin command {command.Key}: {commandResult}");
                // Keeps the first result that is not Successful, e.g. Successful, Unsuccessful,
                // NotExecuted gives Unsuccessful.
                if (result == AdminCommandResult.Successful)
                {
                    result = commandResult;
                }
            }

            return (int)result;
        }

        private static AdminCommandResult ExecuteCommand(string command, string[] values, string release, string folder,
                                                         string sideRelease, string sideFolder, bool autoexec, bool readPrevious)
        {
            // Checked here rather than while parsing, so a missing value is logged with its
            // command and the other commands still run.
            if (values.Any(string.IsNullOrEmpty))
            {
                Default.Warning("Admin command without value: " + command);
                return AdminCommandResult.Unsuccessful;
            }

            switch (command)
            {
                case Command.Actionlist:
                    return ExecuteActionlist(values[0], release, folder, sideRelease, sideFolder, readPrevious);
                case Command.Register:
                    return Register(release, folder, autoexec, false);
                case Command.RegisterSideRelease:
                    return Register(sideRelease, sideFolder, autoexec, true);
                case Command.Copy:
                    return CopyRelease(release, folder, autoexec);
                case Command.Installcomponents:
                    return InstallComponents(release, folder, autoexec);
                case Command.Patch:
                    return ToResult(Patches.ExecuteInstallation(release, LocalServer.IsEnabled()) == PatchCheckResult.Okay);
                case Command.Deletefile:
                    return ToResult(Files.DeleteFile(values[0]));
                case Command.Reinstallfrilobase:
                    RuntimeComponents.ReinstallZenneliaBase();
                    return AdminCommandResult.Successful;
                case Command.InstallDcFoundation:
                    return ToResult(UpdateFunctions.InstallDC(ActionType.InstallDcFoundation));
                case Command.InstallDcSoil:
                    return ToResult(UpdateFunctions.InstallDC(ActionType.InstallDcSoil));
                case Command.UninstallCommand:
                    Release.UninstallZennelia(false, false);
                    return AdminCommandResult.Successful;
                case Command.Uninstallprograms:
                    Release.UninstallZennelia(true, false);
                    return AdminCommandResult.Successful;
                case Command.Uninstallfrilo:
                    Release.UninstallZennelia(true, true);
                    return AdminCommandResult.Successful;
                case Constants.CommandProxy:
                    using (ProxySettings proxySettings = new ProxySettings())
                    {
                        // Blocks until the dialog is closed; the result does not depend on how it
                        // was closed.
                        proxySettings.ShowDialog();
                    }

                    return AdminCommandResult.Successful;
                case Constants.CommandHKLM:
                    // Always the main file; this switch never applies the side-installation file.
                    return ToResult(ApplyHklmValues(GetFileNameHklmValues(false)));
                case Constants.CommandSyncService:
                    return InstallSyncService(values[0]);
                case Constants.WindowsDefenderExclusion:
                    return RunProcess("powershell.exe",
                        $"-NoProfile -NonInteractive -Command Add-MpPreference -ExclusionPath '{values[0]}','{values[1]}'");
                case Constants.CommandInstallEdoc:
                    // The int returned is taken as an AdminCommandResult as it stands.
                    return (AdminCommandResult)Common.InstallEdocWithZenneliaPDF();
                case Constants.CommandInstallZenneliaPDF:
                case Constants.CommandAddZenneliaPDF:
                    return (AdminCommandResult)Common.InstallFRILOPDFOnly();
                case Constants.CommandRemoveZenneliaPDF:
                    return RunProcess("rundll32.exe", $"printui.dll,PrintUIEntry /dl /q /n \"{ZenneliaPdfPrinter}\"");
                case Constants.CommandCheckZenneliaPDF:
                    // The printer counts as installed when its name matches regardless of case.
                    return ToResult(PrinterSettings.InstalledPrinters.Cast<string>()
                                                   .Any(p => string.Equals(p, ZenneliaPdfPrinter, StringComparison.OrdinalIgnoreCase)));
                case Constants.CommandSetWindowsServiceCreds:
                    // The log-on account of the service is entered in the services console.
                    return RunProcess("mmc.exe", "services.msc /s " + SyncServiceName);
                default:
                    return AdminCommandResult.Unsuccessful;
            }
        }

        /// <summary>
        /// Runs the saved action list in the installation monitor in admin mode. The monitor ends with
        /// Abort when an action failed.
        /// </summary>
        private static AdminCommandResult ExecuteActionlist(string file, string release, string folder,
                                                            string sideRelease, string sideFolder, bool readPrevious)
        {
            List<InstallAction> actions = ReadActionlist(file);
            if (actions == null)
            {
                return AdminCommandResult.Unsuccessful;
            }

            // Autoexec is always true here, whatever -autoexec said.
            using (InstallationMonitor monitor = new InstallationMonitor
                                                 {
                                                     IsAdmin = true,
                                                     Autoexec = true,
                                                     Actionlist = actions,
                                                     ReleaseName = release,
                                                     ReleaseFolder = folder,
                                                     ReleaseNameSideInstallation = sideRelease,
                                                     ReleaseFolderSideInstallation = sideFolder,
                                                     ReadPreviousInstallationProgress = readPrevious
                                                 })
            {
                // Any result but Abort, Cancel included, counts as success.
                return monitor.ShowDialog() == DialogResult.Abort ? AdminCommandResult.Unsuccessful : AdminCommandResult.Successful;
            }
        }

        private static AdminCommandResult Register(string release, string folder, bool autoexec, bool sideInstallation)
        {
            // The folder must already exist.
            if (string.IsNullOrEmpty(release) || !Directory.Exists(folder))
            {
                return AdminCommandResult.Unsuccessful;
            }

            using (ManualResetEvent completed = new ManualResetEvent(false))
            {
                RegisterRelease register = new RegisterRelease(release,
                                                               folder,
                                                               (sender, e) => Default.Info(e.FileName),
                                                               () => completed.Set(),
                                                               null,
                                                               null,
                                                               autoexec);
                // DoRegister signals completion only through the callback given above, and WaitOne
                // blocks until it fires. The callback must be raised on every path, or this call
                // waits forever.
                register.DoRegister(true, sideInstallation);
                completed.WaitOne();
            }

            // For a side installation, success means the folder was written to HKLM under
            // RegItemCurrentx86Installation.
            if (sideInstallation)
            {
                return ToResult(Functions.SetRegValue(Constants.KeyZenneliaDirectories, Constants.RegItemCurrentx86Installation, RegistryHive.LocalMachine, folder));
            }

            // Otherwise a RegisterFailed value of 0 or below counts as success.
            return ToResult(Functions.GetZenneliaLmManagementInt(Constants.RegItemRegisterFailed) <= 0);
        }

        private static AdminCommandResult CopyRelease(string release, string folder, bool autoexec)
        {
            // only a release the installation cache holds is copied
            if (string.IsNullOrEmpty(release) || string.IsNullOrEmpty(folder)
                || !Directory.Exists(Path.Combine(Directories.GetInstallationCacheFolder(), release)))
            {
                return AdminCommandResult.Unsuccessful;
            }

            using (ManualResetEvent completed = new ManualResetEvent(false))
            {
                // DoCopy signals completion through the callback; WaitOne blocks until then.
                new MoveFolder(release, folder, (sender, e) => Default.Info(e.Message), () => completed.Set(), autoexec).DoCopy(true);
                completed.WaitOne();
            }

            // Success only means the target folder exists afterwards.
            return ToResult(Directory.Exists(folder));
        }

        private static AdminCommandResult InstallComponents(string release, string folder, bool autoexec)
        {
            using (ManualResetEvent completed = new ManualResetEvent(false))
            {
                RuntimeComponents components = new RuntimeComponents(release, folder);
                // Attached before DoInstallation, so a completion raised during that call is not
                // missed.
                components.CheckInstallCompleted += (sender, e) =>
                                                    {
                                                        Default.Info(e.CompletedMessage);
                                                        completed.Set();
                                                    };
                components.DoInstallation(true, autoexec);
                completed.WaitOne();
            }

            // Always Successful once completion is signalled; the message is only logged.
            return AdminCommandResult.Successful;
        }

        private static AdminCommandResult InstallSyncService(string msi)
        {
            // A cached MSI is used as it is; it is downloaded only when missing.
            string localFile = Path.Combine(Directories.GetZenneliaCachePath(), msi);
            if (!File.Exists(localFile))
            {
                DownloadFunctions.FileDownload(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false),
                                                                        Constants.WebFolderZenneliaAddon, msi), localFile, true);
            }

            // The file's presence decides, not the download call.
            if (!File.Exists(localFile))
            {
                Default.Error("Download failed: " + msi);
                return AdminCommandResult.Unsuccessful;
            }

            // /qb shows basic progress UI without prompts. Only msiexec exit code 0 counts as
            // success.
            return RunProcess("msiexec.exe", $"/i \"{localFile}\" /qb");
        }

        private static AdminCommandResult RunProcess(string fileName, string arguments)
        {
            try
            {
                // No shell: the child runs with this process's rights and without a window, and
                // the call waits for it.
                using (Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                    return ToResult(process.ExitCode == 0);
                }
            }
            catch (Exception e)
            {
                Default.Error(fileName + ": " + e.Message);
                return AdminCommandResult.Unsuccessful;
            }
        }

        private static AdminCommandResult ToResult(bool successful)
        {
            return successful ? AdminCommandResult.Successful : AdminCommandResult.Unsuccessful;
        }

        private static string NextValue(string[] args, ref int index)
        {
            // A following switch is never taken as a value, so a value starting with '-' cannot be
            // passed; e.g. "-folder -x" gives null, and -x is read as a switch.
            if (index + 1 >= args.Length || args[index + 1].StartsWith("-"))
            {
                return null;
            }

            // Moves the caller's index past the consumed value.
            return args[++index];
        }

        /// <summary>
        /// Runs the admin program without side installation.
        /// </summary>
        public static AdminCommandResult Execute(string release, string folder, string args, bool wait = true)
        {
            return StartAdminProgram(release, folder, args, null, null, wait);
        }

        /// <summary>
        /// Starts the admin program elevated ("runas") with release, folder and side installation as
        /// switches in front of the options. A refused elevation gives NotExecuted; without waiting
        /// a started program counts as Successful.
        /// </summary>
        public static AdminCommandResult StartAdminProgram(string release, string folder, string options,
                                                           string sideRelease, string sideFolder, bool wait = true)
        {
            string program = GetAdminProgram();
            if (!File.Exists(program))
            {
                Default.Error("Admin program not found: " + program);
                return AdminCommandResult.AdminProgramNotFound;
            }

            StringBuilder arguments = new StringBuilder();
            AppendArgument(arguments, Command.ReleaseCommand, release);
            AppendArgument(arguments, Command.Folder, folder);
            AppendArgument(arguments, Command.ReleaseCommandSideInstallation, sideRelease);
            AppendArgument(arguments, Command.FolderSideInstallation, sideFolder);
            // Options are appended as given; the caller quotes its own values.
            arguments.Append(options);

            Default.Info(Constants.AdminActionMessage + ": " + arguments);
            using (Process process = new Process
                                     {
                                         StartInfo =
                                         {
                                             FileName = program,
                                             Arguments = arguments.ToString(),
                                             Verb = "runas",
                                             UseShellExecute = true
                                         }
                                     })
            {
                try
                {
                    process.Start();
                }
                catch (Win32Exception e)
                {
                    // e.g. the elevation prompt was declined
                    Default.Warning("Admin program not started: " + e.Message);
                    // Any other start failure of this kind also gives NotExecuted.
                    return AdminCommandResult.NotExecuted;
                }

                if (!wait)
                {
                    return AdminCommandResult.Successful;
                }

                process.WaitForExit();
                // The admin program's exit code is its AdminCommandResult.
                return (AdminCommandResult)process.ExitCode;
            }
        }

        private static void AppendArgument(StringBuilder arguments, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // A value is quoted and followed by a space, e.g. name -x with value C:\A B
                // appends -x "C:\A B" and a space. Empty values are left out entirely.
                arguments.Append(name).Append(" \"").Append(value).Append("\" ");
            }
        }

        /// <summary>
        /// The admin program (ElteVex.exe) lies next to the running program.
        /// </summary>
        public static string GetAdminProgram()
        {
            // BaseDirectory rather than the working directory, so the admin program is found
            // wherever the caller was started from.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AdminProgramName);
        }

        /// <summary>
        /// Writes the actions to the file read back by -actionlist, one action per line:
        /// type;run as admin;enabled;order index;sub index;unpack to release;description. The description
        /// comes last, since it may itself hold ';'.
        /// </summary>
        public static string SaveActionlistForAdmin(List<InstallAction> actions)
        {
            Directories.CreateDirectory(Directories.GetZenneliaCachePath());
            string file = Path.Combine(Directories.GetZenneliaCachePath(), ActionlistFileName);
            // The field order must match ReadActionlist. The description goes last so the 7-part
            // split keeps its ';'. Booleans are written as True/False, which bool.TryParse reads
            // back. A description must not hold a line break.
            File.WriteAllLines(file, actions.Select(a => string.Join(Constants.SeparatorSemicolon.ToString(),
                                                                        ((int)a.ActionType).ToString(CultureInfo.InvariantCulture),
                                                                        a.RunAsAsdmin,
                                                                        a.Enabled,
                                                                        a.OrderIndex.ToString(CultureInfo.InvariantCulture),
                                                                        a.SubIndex.ToString(CultureInfo.InvariantCulture),
                                                                        a.UnpackToRelease,
                                                                        a.Description)));
            return file;
        }

        /// <summary>
        /// Reads a file written by SaveActionlistForAdmin; null when it is missing or damaged.
        /// </summary>
        private static List<InstallAction> ReadActionlist(string file)
        {
            if (!File.Exists(file))
            {
                Default.Error("Action list not found: " + file);
                return null;
            }

            List<InstallAction> actions = new List<InstallAction>();
            foreach (string line in File.ReadAllLines(file).Where(l => l.Length > 0))
            {
                // At most 7 parts, e.g. "3;True;True;10;0;False;a;b" gives the description "a;b".
                string[] values = line.Split(new[] { Constants.SeparatorSemicolon }, 7);
                // One bad line rejects the whole list rather than running part of it.
                if (values.Length != 7 ||
                    !int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int type) ||
                    !bool.TryParse(values[1], out bool runAsAdmin) ||
                    !bool.TryParse(values[2], out bool enabled) ||
                    !int.TryParse(values[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out int orderIndex) ||
                    !int.TryParse(values[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out int subIndex) ||
                    !bool.TryParse(values[5], out bool unpackToRelease))
                {
                    Default.Error("Action list damaged: " + line);
                    return null;
                }

                // SubIndex is no constructor argument, so it is set afterwards.
                actions.Add(new InstallAction(values[6], (ActionType)type, runAsAdmin, enabled, orderIndex, unpackToRelease) { SubIndex = subIndex });
            }

            return actions;
        }

        /// <summary>
        /// File with "key;value name;value" lines that the admin writes to HKLM (-hklm, and the
        /// installation monitor before registering a release). It lies in the cache folder that user
        /// and admin share.
        /// </summary>
        public static string GetFileNameHklmValues(bool sideInstallation)
        {
            // Creates the folder so the caller can write the file straight away.
            Directories.CreateDirectory(Directories.GetZenneliaCachePath());
            return Path.Combine(Directories.GetZenneliaCachePath(), sideInstallation ? HklmValuesFileNameSideInstallation : HklmValuesFileName);
        }

        /// <summary>
        /// Writes the values of the file to HKLM and deletes the file once all were written.
        /// </summary>
        private static bool ApplyHklmValues(string file)
        {
            if (!File.Exists(file))
            {
                return false;
            }

            bool successful = true;
            foreach (string line in File.ReadAllLines(file))
            {
                // Split without a limit: a value holding ';' gives more than 3 parts, and the line
                // is rejected.
                string[] values = line.Split(Constants.SeparatorSemicolon);
                if (values.Length != 3 || !Functions.SetRegValue(values[0], values[1], RegistryHive.LocalMachine, values[2]))
                {
                    Default.Error("HKLM value not written: " + line);
                    successful = false;
                }
            }

            // The file is kept when any line failed, so -hklm can be run again; the lines already
            // written are then written again.
            if (successful)
            {
                Files.DeleteFile(file);
            }

            return successful;
        }

        /// <summary>
        /// Copies the user's layout folder to HKLM through the admin program.
        /// </summary>
        public static void SaveLayoutToHKLM()
        {
            string layoutFolder = Functions.GetZenneliaCuDirectories(Constants.RegItemLayoutPath);
            if (string.IsNullOrEmpty(layoutFolder))
            {
                return;
            }

            // One SetHklm action, run as admin and enabled; its description joins key, value name
            // and folder with AlternateSeperator.
            InstallAction action = new InstallAction(Constants.KeyZenneliaDirectories + Constants.AlternateSeperator + Constants.RegItemLayoutPath +
                                                     Constants.AlternateSeperator + layoutFolder, ActionType.SetHklm, true, true, 0, false);
            string file = SaveActionlistForAdmin(new List<InstallAction> { action });
            // Waits for the admin program, but its result is not used.
            StartAdminProgram(null, null, Command.Actionlist + " \"" + file + "\"", null, null, true);
        }
    }
}
