using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Zennelia.Common;
using Zennelia.Security;
using Zennelia.Webservice.Client.Helper;

namespace Zennelia.Licensing.Common
{
    /// <summary>
    /// Programs, system licence and host functions used by the licensing.
    /// </summary>
    public static class Tools
    {
        private const string LicenceManagerExe = "Zennelia.LicenceManager.exe";
        private const string DCDongleDeactivatedSetting = "DCDongleDeactivated";

        private static LicenseData _licenseData;

        public static bool GetProgramByProgramKey(int key, out BaseProgram program)
        {
            program = ProgramList.Instance[key];
            return program != null;
        }

        public static IEnumerable<BaseProgram> GetPrograms()
        {
            return ProgramList.Instance.Programms.Values;
        }

        /// <summary>
        /// Set only by the licence file itself.
        /// </summary>
        public static bool IsDCDongleDeactivated()
        {
            string value;
            // Reads the licence file anew on each call; only the exact text "1" counts, and a
            // missing setting gives false.
            return GetLicenseData(true).Settings.TryGetValue(DCDongleDeactivatedSetting, out value) && value == "1";
        }

        /// <summary>
        /// The system licence; an empty licence (no customer, nothing licensed) when it cannot be read.
        /// </summary>
        public static LicenseData GetLicenseData(bool reload)
        {
            // With reload false the cached licence is returned, but the first call always reads
            // the file.
            if (!reload && _licenseData != null)
            {
                return _licenseData;
            }
            var licenseData = new LicenseData();
            try
            {
                licenseData.ReadFromCrypted(LicenseData.SystemLicenseFile);
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.Warning, "System licence not read: " + ex.Message);
                // A fresh object, so nothing from a partly read file remains; this empty licence
                // is cached too.
                licenseData = new LicenseData();
            }
            _licenseData = licenseData;
            return licenseData;
        }

        public static int GetCustomerNumber()
        {
            return GetLicenseData(true).ClientNumber;
        }

        public static string GetCustomerName()
        {
            return GetLicenseData(true).ClientName;
        }

        public static string GetUniqueIdentifier()
        {
            return UniqueIdentifier.GetValue();
        }

        public static void KillProgramByProgramKey(int programKey)
        {
            BaseProgram program;
            // An unknown key or a program without an exe path kills nothing.
            if (!GetProgramByProgramKey(programKey, out program) || string.IsNullOrEmpty(program.ExePath))
            {
                return;
            }
            // Matched by file name alone, so every running process of that name is killed,
            // wherever it was started from.
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(program.ExePath)))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    // A process that exited meanwhile or cannot be killed is only logged; the loop
                    // goes on with the rest.
                    Logging.Log(LogType.Warning, ex.Message);
                }
            }
        }

        public static int GetLanguageShellId()
        {
            return Zennelia.Common.Registry.GetSettings("LanguageShell", Zennelia.Environment.EnglishLanguage);
        }

        /// <summary>
        /// Opens the licence manager on the given page.
        /// </summary>
        public static void StartLicenceManager(string page)
        {
            var exe = Path.Combine(Zennelia.Environment.ExePath, LicenceManagerExe);
            if (!File.Exists(exe))
            {
                Logging.Log(LogType.Error, "Licence manager not found: " + exe);
                return;
            }
            Process.Start(exe, page);
        }
    }
}
