namespace Zennelia.Licensing.ServiceReference {
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
        internal class LicenceBackendServiceClient : System.ServiceModel.ClientBase<Zennelia.Licensing.ServiceReference.ILicenceBackendService>, ILicenceBackendService {
            
            /// <remarks/>
            public LicenceBackendServiceClient() {
            }
            
            /// <remarks/>
            public LicenceBackendServiceClient(string endpointConfigurationName) : 
                    base(endpointConfigurationName) {
            }
            
            /// <remarks/>
            public LicenceBackendServiceClient(string endpointConfigurationName, string remoteAddress) : 
                    base(endpointConfigurationName, remoteAddress) {
            }
            
            /// <remarks/>
            public LicenceBackendServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                    base(endpointConfigurationName, remoteAddress) {
            }
            
            /// <remarks/>
            public LicenceBackendServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                    base(binding, remoteAddress) {
            }
            
            /// <remarks/>
            public bool CheckConnectivity(int customerNumber) {
                return base.Channel.CheckConnectivity(customerNumber);
            }
            
            /// <remarks/>
            public void SetLicenceType(LicenceType licenceType, int customerNumber) {
                base.Channel.SetLicenceType(licenceType, customerNumber);
            }
            
            /// <remarks/>
            public Result CheckLicenceAvailable(CustomerLicenceData data) {
                return base.Channel.CheckLicenceAvailable(data);
            }
            
            /// <remarks/>
            public Result CheckLicenceAvailableWithFcc(CustomerLicenceData data) {
                return base.Channel.CheckLicenceAvailableWithFcc(data);
            }
            
            /// <remarks/>
            public System.Collections.Generic.Dictionary<int, Result> CheckLicencesAvailable(System.Collections.Generic.List<CustomerLicenceData> data) {
                return base.Channel.CheckLicencesAvailable(data);
            }
            
            /// <remarks/>
            public void ReleaseWebLicence(CustomerLicenceData data) {
                base.Channel.ReleaseWebLicence(data);
            }
            
            /// <remarks/>
            public void ReleaseWebLicencewithFcc(CustomerLicenceData data) {
                base.Channel.ReleaseWebLicencewithFcc(data);
            }
            
            /// <remarks/>
            public void ReleaseMultiple(CustomerLicenceData data, System.Collections.Generic.List<int> prgKeys) {
                base.Channel.ReleaseMultiple(data, prgKeys);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<ProgramsData> GetPrograms(int customerNumber, System.Collections.Generic.List<int> programKeys) {
                return base.Channel.GetPrograms(customerNumber, programKeys);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<ProgramsData> GetAllPrograms(int customerNumber) {
                return base.Channel.GetAllPrograms(customerNumber);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceCheckData> GetActiveLicences(int customerNumber) {
                return base.Channel.GetActiveLicences(customerNumber);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceCheckData> GetFailedWebLicenceChecks(int customerNumber, System.DateTime from, System.DateTime to) {
                return base.Channel.GetFailedWebLicenceChecks(customerNumber, from, to);
            }
            
            /// <remarks/>
            public bool UserHasSameLicenceCountOnAllPrograms(int customerNumber, System.Collections.Generic.List<int> programKeys) {
                return base.Channel.UserHasSameLicenceCountOnAllPrograms(customerNumber, programKeys);
            }
            
            /// <remarks/>
            public bool AllowedToRegisterAll(int customerNumber, System.Collections.Generic.List<int> programKeys) {
                return base.Channel.AllowedToRegisterAll(customerNumber, programKeys);
            }
            
            /// <remarks/>
            public bool MayDelete(int idLicenceData) {
                return base.Channel.MayDelete(idLicenceData);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceData> GetRegisteredLicencesByType(int customerNumber, LicenceRegistrationType licenceRegistrationType) {
                return base.Channel.GetRegisteredLicencesByType(customerNumber, licenceRegistrationType);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceData> GetRegisteredLicences(int customerNumber) {
                return base.Channel.GetRegisteredLicences(customerNumber);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UserRelationData, LicenceData>> GetUserRelationData(int customerNumber) {
                return base.Channel.GetUserRelationData(customerNumber);
            }
            
            /// <remarks/>
            public void RegisterLicenceAll(string hashIdentifier, string name, int customerNumber, LicenceRegistrationType licenceRegistrationType, System.Collections.Generic.List<int> programKeys) {
                base.Channel.RegisterLicenceAll(hashIdentifier, name, customerNumber, licenceRegistrationType, programKeys);
            }
            
            /// <remarks/>
            public void RegisterLicenceDataEntry(string hashIdentifier, string name, int customerNumber, LicenceRegistrationType licenceRegistrationType) {
                base.Channel.RegisterLicenceDataEntry(hashIdentifier, name, customerNumber, licenceRegistrationType);
            }
            
            /// <remarks/>
            public void RegisterLicenceRange(int customerNumber, System.Collections.Generic.List<UserRelationData> newRelations) {
                base.Channel.RegisterLicenceRange(customerNumber, newRelations);
            }
            
            /// <remarks/>
            public void RemoveRegistration(string hashIdentifier, int customerNumber, LicenceRegistrationType licenceRegistrationType) {
                base.Channel.RemoveRegistration(hashIdentifier, customerNumber, licenceRegistrationType);
            }
            
            /// <remarks/>
            public string GetNameFromHashIdentifier(string hashIdentifier, int customerNumber) {
                return base.Channel.GetNameFromHashIdentifier(hashIdentifier, customerNumber);
            }
            
            /// <remarks/>
            public void SetNameToHashIdentifier(string hashIdentifier, string name, int customerNumber) {
                base.Channel.SetNameToHashIdentifier(hashIdentifier, name, customerNumber);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceBackupData> GetLicenceBackupData(int customerNumber) {
                return base.Channel.GetLicenceBackupData(customerNumber);
            }
            
            /// <remarks/>
            public bool HasWeblicences(int customerNumber) {
                return base.Channel.HasWeblicences(customerNumber);
            }
            
            /// <remarks/>
            public bool MoveSingleLicence(int from, int to) {
                return base.Channel.MoveSingleLicence(from, to);
            }
            
            /// <remarks/>
            public void ResetWebLicences(int customerNumber) {
                base.Channel.ResetWebLicences(customerNumber);
            }
            
            /// <remarks/>
            public void RenameLicenceDataEntry(int id, string name) {
                base.Channel.RenameLicenceDataEntry(id, name);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceCheckData> GetRegisteredWebRegistrations(int customerNumber) {
                return base.Channel.GetRegisteredWebRegistrations(customerNumber);
            }
            
            /// <remarks/>
            public bool IsInBlacklist(int customerNumber, string hashIdentifier) {
                return base.Channel.IsInBlacklist(customerNumber, hashIdentifier);
            }
            
            /// <remarks/>
            public void BlockUser(int customerNumber, string hashIdentifier) {
                base.Channel.BlockUser(customerNumber, hashIdentifier);
            }
            
            /// <remarks/>
            public void AllowUser(int customerNumber, string hashIdentifier) {
                base.Channel.AllowUser(customerNumber, hashIdentifier);
            }
            
            /// <remarks/>
            public void SetPassword(int customerNumber, string mailAdress) {
                base.Channel.SetPassword(customerNumber, mailAdress);
            }
            
            /// <remarks/>
            public void ChangePassword(int customerNumber, string password) {
                base.Channel.ChangePassword(customerNumber, password);
            }
            
            /// <remarks/>
            public PasswordData GetPasswordData(int customerNumber) {
                return base.Channel.GetPasswordData(customerNumber);
            }
            
            /// <remarks/>
            public string ForgotPassword(int customerNumber) {
                return base.Channel.ForgotPassword(customerNumber);
            }
            
            /// <remarks/>
            public void DeletePassword(int customerNumber) {
                base.Channel.DeletePassword(customerNumber);
            }
            
            /// <remarks/>
            public void SetAutoRegister(int customerNumber, bool autoregister) {
                base.Channel.SetAutoRegister(customerNumber, autoregister);
            }
            
            /// <remarks/>
            public bool GetAutoRegister(int customerNumber) {
                return base.Channel.GetAutoRegister(customerNumber);
            }
            
            /// <remarks/>
            public bool RemoveWebRegistration(int customerNumber, string hashIdentifier) {
                return base.Channel.RemoveWebRegistration(customerNumber, hashIdentifier);
            }
            
            /// <remarks/>
            public bool GetUseMachineNameInsteadWindowsUser(int customerNumber) {
                return base.Channel.GetUseMachineNameInsteadWindowsUser(customerNumber);
            }
            
            /// <remarks/>
            public void SetUseMachineNameInsteadWindowsUser(int customerNumber, bool enable) {
                base.Channel.SetUseMachineNameInsteadWindowsUser(customerNumber, enable);
            }
            
            /// <remarks/>
            public bool RemoveAllWebRegistration(int customerNumber, System.Collections.Generic.List<string> hashIdentifiers) {
                return base.Channel.RemoveAllWebRegistration(customerNumber, hashIdentifiers);
            }
            
            /// <remarks/>
            public void SetUseMachineAndUserNameInsteadWindowsUser(int customerNumber, bool enable) {
                base.Channel.SetUseMachineAndUserNameInsteadWindowsUser(customerNumber, enable);
            }
            
            /// <remarks/>
            public bool GetUseMachineAndUserNameInsteadWindowsUser(int customerNumber) {
                return base.Channel.GetUseMachineAndUserNameInsteadWindowsUser(customerNumber);
            }
            
            /// <remarks/>
            public string GetAllActiveLicencesForCLI(int customerNumber) {
                return base.Channel.GetAllActiveLicencesForCLI(customerNumber);
            }
        }
}
