// Stand-in for the licence backend web service (WCF, HTTPS) and the local-network licence server
// (WCF, HTTP). It ALWAYS REFUSES: no licence is ever available, lists are empty, writes are refused.
// It is compiled with the contracts of 013 (ServiceReference) and 019 (LocalNetworkServiceReference).
// Usage: mono LicenceServer.exe <https backend url> <http local server url>
//        mono LicenceServer.exe --configure   points this machine's settings at it: the licence
//        server list (Zennelia.Environment.GetLicenceServerFile) and the Settings value LocalLicenceServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Local = Zennelia.Licensing.Common.LocalNetworkServiceReference;

namespace Zennelia.Licensing.ServiceReference
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class RefusingBackend : ILicenceBackendService
    {
        private static Result Refused()
        {
            // An explicit NotAvailable: a default Result would read as Available.
            return new Result { CheckResult = LicenceCheckResult.NotAvailable, AvailableLicencesForProgram = 0, ReservedDongleAndSingleLicences = new List<string>(), ReservedWeblicences = new List<string>() };
        }

        private static void Log(string operation)
        {
            Console.WriteLine(DateTime.Now.ToString("s") + " backend " + operation);
        }

        private static FaultException Refuse(string operation)
        {
            Log(operation + " refused");
            return new FaultException("refused");
        }

        // Answers true so that requests reach the refusal below instead of the offline grace.
        public bool CheckConnectivity(int customerNumber) { Log("CheckConnectivity"); return true; }
        public Result CheckLicenceAvailable(CustomerLicenceData data) { Log("CheckLicenceAvailable " + data.PrgKey); return Refused(); }
        public Result CheckLicenceAvailableWithFcc(CustomerLicenceData data) { Log("CheckLicenceAvailableWithFcc " + data.PrgKey); return Refused(); }
        public Dictionary<int, Result> CheckLicencesAvailable(List<CustomerLicenceData> data)
        {
            Log("CheckLicencesAvailable " + string.Join(",", data.Select(c => c.PrgKey)));
            return data.Select(c => c.PrgKey).Distinct().ToDictionary(k => k, k => Refused());
        }
        public void ReleaseWebLicence(CustomerLicenceData data) { Log("ReleaseWebLicence " + data.PrgKey); }
        public void ReleaseWebLicencewithFcc(CustomerLicenceData data) { Log("ReleaseWebLicencewithFcc " + data.PrgKey); }
        public void ReleaseMultiple(CustomerLicenceData data, List<int> prgKeys) { Log("ReleaseMultiple"); }
        public List<ProgramsData> GetPrograms(int customerNumber, List<int> programKeys) { return new List<ProgramsData>(); }
        public List<ProgramsData> GetAllPrograms(int customerNumber) { return new List<ProgramsData>(); }
        public List<LicenceCheckData> GetActiveLicences(int customerNumber) { return new List<LicenceCheckData>(); }
        public List<LicenceCheckData> GetFailedWebLicenceChecks(int customerNumber, DateTime from, DateTime to) { return new List<LicenceCheckData>(); }
        public bool UserHasSameLicenceCountOnAllPrograms(int customerNumber, List<int> programKeys) { return false; }
        public bool AllowedToRegisterAll(int customerNumber, List<int> programKeys) { return false; }
        public bool MayDelete(int idLicenceData) { return false; }
        public List<LicenceData> GetRegisteredLicencesByType(int customerNumber, LicenceRegistrationType licenceRegistrationType) { return new List<LicenceData>(); }
        public List<LicenceData> GetRegisteredLicences(int customerNumber) { return new List<LicenceData>(); }
        public List<KeyValuePair<UserRelationData, LicenceData>> GetUserRelationData(int customerNumber) { return new List<KeyValuePair<UserRelationData, LicenceData>>(); }
        public string GetNameFromHashIdentifier(string hashIdentifier, int customerNumber) { return ""; }
        public List<LicenceBackupData> GetLicenceBackupData(int customerNumber) { return new List<LicenceBackupData>(); }
        public bool HasWeblicences(int customerNumber) { return false; }
        public bool MoveSingleLicence(int from, int to) { return false; }
        public List<LicenceCheckData> GetRegisteredWebRegistrations(int customerNumber) { return new List<LicenceCheckData>(); }
        public bool IsInBlacklist(int customerNumber, string hashIdentifier) { return true; }
        public PasswordData GetPasswordData(int customerNumber) { return new PasswordData { Active = false }; }
        public string ForgotPassword(int customerNumber) { return ""; }
        public bool GetAutoRegister(int customerNumber) { return false; }
        public bool RemoveWebRegistration(int customerNumber, string hashIdentifier) { return false; }
        public bool GetUseMachineNameInsteadWindowsUser(int customerNumber) { return false; }
        public bool RemoveAllWebRegistration(int customerNumber, List<string> hashIdentifiers) { return false; }
        public bool GetUseMachineAndUserNameInsteadWindowsUser(int customerNumber) { return false; }
        public string GetAllActiveLicencesForCLI(int customerNumber) { return ""; }
        public void SetLicenceType(LicenceType licenceType, int customerNumber) { throw Refuse("SetLicenceType"); }
        public void RegisterLicenceAll(string hashIdentifier, string name, int customerNumber, LicenceRegistrationType licenceRegistrationType, List<int> programKeys) { throw Refuse("RegisterLicenceAll"); }
        public void RegisterLicenceDataEntry(string hashIdentifier, string name, int customerNumber, LicenceRegistrationType licenceRegistrationType) { throw Refuse("RegisterLicenceDataEntry"); }
        public void RegisterLicenceRange(int customerNumber, List<UserRelationData> newRelations) { throw Refuse("RegisterLicenceRange"); }
        public void RemoveRegistration(string hashIdentifier, int customerNumber, LicenceRegistrationType licenceRegistrationType) { throw Refuse("RemoveRegistration"); }
        public void SetNameToHashIdentifier(string hashIdentifier, string name, int customerNumber) { throw Refuse("SetNameToHashIdentifier"); }
        public void ResetWebLicences(int customerNumber) { throw Refuse("ResetWebLicences"); }
        public void RenameLicenceDataEntry(int id, string name) { throw Refuse("RenameLicenceDataEntry"); }
        public void BlockUser(int customerNumber, string hashIdentifier) { throw Refuse("BlockUser"); }
        public void AllowUser(int customerNumber, string hashIdentifier) { throw Refuse("AllowUser"); }
        public void SetPassword(int customerNumber, string mailAdress) { throw Refuse("SetPassword"); }
        public void ChangePassword(int customerNumber, string password) { throw Refuse("ChangePassword"); }
        public void DeletePassword(int customerNumber) { throw Refuse("DeletePassword"); }
        public void SetAutoRegister(int customerNumber, bool autoregister) { throw Refuse("SetAutoRegister"); }
        public void SetUseMachineNameInsteadWindowsUser(int customerNumber, bool enable) { throw Refuse("SetUseMachineNameInsteadWindowsUser"); }
        public void SetUseMachineAndUserNameInsteadWindowsUser(int customerNumber, bool enable) { throw Refuse("SetUseMachineAndUserNameInsteadWindowsUser"); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class RefusingLocalServer : Local.ILocalLicenceBackendService
    {
        public Local.Result LicenceAvailable(Local.LicenceData data)
        {
            Console.WriteLine(DateTime.Now.ToString("s") + " local LicenceAvailable " + data.PrgKey);
            // An explicit NoFreeLicence: the client reads any other unknown value as Available.
            return new Local.Result { CheckResult = Local.LicenceCheckResult.NoFreeLicence, AvailableLicencesForProgram = 0, ReservedDongleAndSingleLicences = new List<string>(), ReservedWeblicences = new List<string>() };
        }

        public void ReleaseLicence(Local.LicenceData data) { Console.WriteLine(DateTime.Now.ToString("s") + " local ReleaseLicence " + data.PrgKey); }
        public void ReleaseLicenceWithFCC(Local.LicenceData data) { Console.WriteLine(DateTime.Now.ToString("s") + " local ReleaseLicenceWithFCC " + data.PrgKey); }
        public List<Local.LicenceCheckData> GetLicenceChecks() { return new List<Local.LicenceCheckData>(); }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            if (args[0] == "--configure")
            {
                var serverList = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zennelia2010", "LicenceServer.txt");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(serverList));
                System.IO.File.WriteAllLines(serverList, new[] { "localhost,1", "localhost,1" });
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Valsatec + Beldevan GmbH\Globals\Settings"))
                {
                    key.SetValue("LocalLicenceServer", "127.0.0.1");
                }
                return;
            }
            var backend = new ServiceHost(new RefusingBackend(), new Uri(args[0]));
            backend.AddServiceEndpoint(typeof(ILicenceBackendService), new BasicHttpBinding(BasicHttpSecurityMode.Transport), "");
            backend.Open();
            var local = new ServiceHost(new RefusingLocalServer(), new Uri(args[1]));
            local.AddServiceEndpoint(typeof(Local.ILocalLicenceBackendService), new BasicHttpBinding(), "");
            local.Open();
            Console.WriteLine("listening " + args[0] + " " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
