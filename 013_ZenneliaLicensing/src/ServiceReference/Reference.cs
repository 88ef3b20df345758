namespace Zennelia.Licensing.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference.ILicenceBackendService")]
    internal interface ILicenceBackendService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/CheckConnectivity", ReplyAction="http://tempuri.org/ILicenceBackendService/CheckConnectivityResponse")]
        bool CheckConnectivity(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetLicenceType", ReplyAction="http://tempuri.org/ILicenceBackendService/SetLicenceTypeResponse")]
        void SetLicenceType(LicenceType licenceType, int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/CheckLicenceAvailable", ReplyAction="http://tempuri.org/ILicenceBackendService/CheckLicenceAvailableResponse")]
        Zennelia.Licensing.ServiceReference.Result CheckLicenceAvailable(Zennelia.Licensing.ServiceReference.CustomerLicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/CheckLicenceAvailableWithFcc", ReplyAction="http://tempuri.org/ILicenceBackendService/CheckLicenceAvailableWithFccResponse")]
        Zennelia.Licensing.ServiceReference.Result CheckLicenceAvailableWithFcc(Zennelia.Licensing.ServiceReference.CustomerLicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/CheckLicencesAvailable", ReplyAction="http://tempuri.org/ILicenceBackendService/CheckLicencesAvailableResponse")]
        System.Collections.Generic.Dictionary<int, Zennelia.Licensing.ServiceReference.Result> CheckLicencesAvailable(System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.CustomerLicenceData> data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ReleaseWebLicence", ReplyAction="http://tempuri.org/ILicenceBackendService/ReleaseWebLicenceResponse")]
        void ReleaseWebLicence(Zennelia.Licensing.ServiceReference.CustomerLicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ReleaseWebLicencewithFcc", ReplyAction="http://tempuri.org/ILicenceBackendService/ReleaseWebLicencewithFccResponse")]
        void ReleaseWebLicencewithFcc(Zennelia.Licensing.ServiceReference.CustomerLicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ReleaseMultiple", ReplyAction="http://tempuri.org/ILicenceBackendService/ReleaseMultipleResponse")]
        void ReleaseMultiple(Zennelia.Licensing.ServiceReference.CustomerLicenceData data, System.Collections.Generic.List<int> prgKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetPrograms", ReplyAction="http://tempuri.org/ILicenceBackendService/GetProgramsResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.ProgramsData> GetPrograms(int customerNumber, System.Collections.Generic.List<int> programKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetAllPrograms", ReplyAction="http://tempuri.org/ILicenceBackendService/GetAllProgramsResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.ProgramsData> GetAllPrograms(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetActiveLicences", ReplyAction="http://tempuri.org/ILicenceBackendService/GetActiveLicencesResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceCheckData> GetActiveLicences(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetFailedWebLicenceChecks", ReplyAction="http://tempuri.org/ILicenceBackendService/GetFailedWebLicenceChecksResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceCheckData> GetFailedWebLicenceChecks(int customerNumber, System.DateTime from, System.DateTime to);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/UserHasSameLicenceCountOnAllPrograms", ReplyAction="http://tempuri.org/ILicenceBackendService/UserHasSameLicenceCountOnAllProgramsRespo" +
            "nse")]
        bool UserHasSameLicenceCountOnAllPrograms(int customerNumber, System.Collections.Generic.List<int> programKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/AllowedToRegisterAll", ReplyAction="http://tempuri.org/ILicenceBackendService/AllowedToRegisterAllResponse")]
        bool AllowedToRegisterAll(int customerNumber, System.Collections.Generic.List<int> programKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/MayDelete", ReplyAction="http://tempuri.org/ILicenceBackendService/MayDeleteResponse")]
        bool MayDelete(int idLicenceData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetRegisteredLicencesByType", ReplyAction="http://tempuri.org/ILicenceBackendService/GetRegisteredLicencesByTypeResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceData> GetRegisteredLicencesByType(int customerNumber, Zennelia.Licensing.ServiceReference.LicenceRegistrationType licenceRegistrationType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetRegisteredLicences", ReplyAction="http://tempuri.org/ILicenceBackendService/GetRegisteredLicencesResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceData> GetRegisteredLicences(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetUserRelationData", ReplyAction="http://tempuri.org/ILicenceBackendService/GetUserRelationDataResponse")]
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Zennelia.Licensing.ServiceReference.UserRelationData, Zennelia.Licensing.ServiceReference.LicenceData>> GetUserRelationData(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RegisterLicenceAll", ReplyAction="http://tempuri.org/ILicenceBackendService/RegisterLicenceAllResponse")]
        void RegisterLicenceAll(string hashIdentifier, string name, int customerNumber, Zennelia.Licensing.ServiceReference.LicenceRegistrationType licenceRegistrationType, System.Collections.Generic.List<int> programKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RegisterLicenceDataEntry", ReplyAction="http://tempuri.org/ILicenceBackendService/RegisterLicenceDataEntryResponse")]
        void RegisterLicenceDataEntry(string hashIdentifier, string name, int customerNumber, Zennelia.Licensing.ServiceReference.LicenceRegistrationType licenceRegistrationType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RegisterLicenceRange", ReplyAction="http://tempuri.org/ILicenceBackendService/RegisterLicenceRangeResponse")]
        void RegisterLicenceRange(int customerNumber, System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.UserRelationData> newRelations);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RemoveRegistration", ReplyAction="http://tempuri.org/ILicenceBackendService/RemoveRegistrationResponse")]
        void RemoveRegistration(string hashIdentifier, int customerNumber, Zennelia.Licensing.ServiceReference.LicenceRegistrationType licenceRegistrationType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetNameFromHashIdentifier", ReplyAction="http://tempuri.org/ILicenceBackendService/GetNameFromHashIdentifierResponse")]
        string GetNameFromHashIdentifier(string hashIdentifier, int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetNameToHashIdentifier", ReplyAction="http://tempuri.org/ILicenceBackendService/SetNameToHashIdentifierResponse")]
        void SetNameToHashIdentifier(string hashIdentifier, string name, int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetLicenceBackupData", ReplyAction="http://tempuri.org/ILicenceBackendService/GetLicenceBackupDataResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceBackupData> GetLicenceBackupData(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/HasWeblicences", ReplyAction="http://tempuri.org/ILicenceBackendService/HasWeblicencesResponse")]
        bool HasWeblicences(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/MoveSingleLicence", ReplyAction="http://tempuri.org/ILicenceBackendService/MoveSingleLicenceResponse")]
        bool MoveSingleLicence(int from, int to);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ResetWebLicences", ReplyAction="http://tempuri.org/ILicenceBackendService/ResetWebLicencesResponse")]
        void ResetWebLicences(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RenameLicenceDataEntry", ReplyAction="http://tempuri.org/ILicenceBackendService/RenameLicenceDataEntryResponse")]
        void RenameLicenceDataEntry(int id, string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetRegisteredWebRegistrations", ReplyAction="http://tempuri.org/ILicenceBackendService/GetRegisteredWebRegistrationsResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.ServiceReference.LicenceCheckData> GetRegisteredWebRegistrations(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/IsInBlacklist", ReplyAction="http://tempuri.org/ILicenceBackendService/IsInBlacklistResponse")]
        bool IsInBlacklist(int customerNumber, string hashIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/BlockUser", ReplyAction="http://tempuri.org/ILicenceBackendService/BlockUserResponse")]
        void BlockUser(int customerNumber, string hashIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/AllowUser", ReplyAction="http://tempuri.org/ILicenceBackendService/AllowUserResponse")]
        void AllowUser(int customerNumber, string hashIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetPassword", ReplyAction="http://tempuri.org/ILicenceBackendService/SetPasswordResponse")]
        void SetPassword(int customerNumber, string mailAdress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ChangePassword", ReplyAction="http://tempuri.org/ILicenceBackendService/ChangePasswordResponse")]
        void ChangePassword(int customerNumber, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetPasswordData", ReplyAction="http://tempuri.org/ILicenceBackendService/GetPasswordDataResponse")]
        Zennelia.Licensing.ServiceReference.PasswordData GetPasswordData(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/ForgotPassword", ReplyAction="http://tempuri.org/ILicenceBackendService/ForgotPasswordResponse")]
        string ForgotPassword(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/DeletePassword", ReplyAction="http://tempuri.org/ILicenceBackendService/DeletePasswordResponse")]
        void DeletePassword(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetAutoRegister", ReplyAction="http://tempuri.org/ILicenceBackendService/SetAutoRegisterResponse")]
        void SetAutoRegister(int customerNumber, bool autoregister);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetAutoRegister", ReplyAction="http://tempuri.org/ILicenceBackendService/GetAutoRegisterResponse")]
        bool GetAutoRegister(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RemoveWebRegistration", ReplyAction="http://tempuri.org/ILicenceBackendService/RemoveWebRegistrationResponse")]
        bool RemoveWebRegistration(int customerNumber, string hashIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetUseMachineNameInsteadWindowsUser", ReplyAction="http://tempuri.org/ILicenceBackendService/GetUseMachineNameInsteadWindowsUserResponse" +
            "")]
        bool GetUseMachineNameInsteadWindowsUser(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetUseMachineNameInsteadWindowsUser", ReplyAction="http://tempuri.org/ILicenceBackendService/SetUseMachineNameInsteadWindowsUserResponse" +
            "")]
        void SetUseMachineNameInsteadWindowsUser(int customerNumber, bool enable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/RemoveAllWebRegistration", ReplyAction="http://tempuri.org/ILicenceBackendService/RemoveAllWebRegistrationResponse")]
        bool RemoveAllWebRegistration(int customerNumber, System.Collections.Generic.List<string> hashIdentifiers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/SetUseMachineAndUserNameInsteadWindowsUser", ReplyAction="http://tempuri.org/ILicenceBackendService/SetUseMachineAndUserNameInsteadWindowsUserRespons" +
            "e")]
        void SetUseMachineAndUserNameInsteadWindowsUser(int customerNumber, bool enable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetUseMachineAndUserNameInsteadWindowsUser", ReplyAction="http://tempuri.org/ILicenceBackendService/GetUseMachineAndUserNameInsteadWindowsUserRespo" +
            "nse")]
        bool GetUseMachineAndUserNameInsteadWindowsUser(int customerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenceBackendService/GetAllActiveLicencesForCLI", ReplyAction="http://tempuri.org/ILicenceBackendService/GetAllActiveLicencesForCLIResponse")]
        string GetAllActiveLicencesForCLI(int customerNumber);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceCheckResult", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    internal enum LicenceCheckResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Available = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAvailable = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoBaseLicenceLeft = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Blocked = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotReachable = 100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WorkplaceCountExceeded = 1000,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceRegistrationType", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    internal enum LicenceRegistrationType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dongle = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleLicene = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceType", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    internal enum LicenceType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Registration = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleLicence = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dongle = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebMultiLicence = 4,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Result", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class Result : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AvailableLicencesForProgramField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LicenceCheckResult CheckResultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> ReservedDongleAndSingleLicencesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> ReservedWeblicencesField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int AvailableLicencesForProgram {
            get {
                return this.AvailableLicencesForProgramField;
            }
            set {
                if ((this.AvailableLicencesForProgramField.Equals(value) != true)) {
                    this.AvailableLicencesForProgramField = value;
                    this.RaisePropertyChanged("AvailableLicencesForProgram");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal LicenceCheckResult CheckResult {
            get {
                return this.CheckResultField;
            }
            set {
                if ((this.CheckResultField.Equals(value) != true)) {
                    this.CheckResultField = value;
                    this.RaisePropertyChanged("CheckResult");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<string> ReservedDongleAndSingleLicences {
            get {
                return this.ReservedDongleAndSingleLicencesField;
            }
            set {
                if ((object.ReferenceEquals(this.ReservedDongleAndSingleLicencesField, value) != true)) {
                    this.ReservedDongleAndSingleLicencesField = value;
                    this.RaisePropertyChanged("ReservedDongleAndSingleLicences");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<string> ReservedWeblicences {
            get {
                return this.ReservedWeblicencesField;
            }
            set {
                if ((object.ReferenceEquals(this.ReservedWeblicencesField, value) != true)) {
                    this.ReservedWeblicencesField = value;
                    this.RaisePropertyChanged("ReservedWeblicences");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CustomerLicenceData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class CustomerLicenceData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ComputerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CustomerNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HashIdentifierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<int> LicenceOptionsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PrgKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WindowsUserField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ComputerName {
            get {
                return this.ComputerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ComputerNameField, value) != true)) {
                    this.ComputerNameField = value;
                    this.RaisePropertyChanged("ComputerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int CustomerNumber {
            get {
                return this.CustomerNumberField;
            }
            set {
                if ((this.CustomerNumberField.Equals(value) != true)) {
                    this.CustomerNumberField = value;
                    this.RaisePropertyChanged("CustomerNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string HashIdentifier {
            get {
                return this.HashIdentifierField;
            }
            set {
                if ((object.ReferenceEquals(this.HashIdentifierField, value) != true)) {
                    this.HashIdentifierField = value;
                    this.RaisePropertyChanged("HashIdentifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<int> LicenceOptions {
            get {
                return this.LicenceOptionsField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenceOptionsField, value) != true)) {
                    this.LicenceOptionsField = value;
                    this.RaisePropertyChanged("LicenceOptions");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int PrgKey {
            get {
                return this.PrgKeyField;
            }
            set {
                if ((this.PrgKeyField.Equals(value) != true)) {
                    this.PrgKeyField = value;
                    this.RaisePropertyChanged("PrgKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WindowsUser {
            get {
                return this.WindowsUserField;
            }
            set {
                if ((object.ReferenceEquals(this.WindowsUserField, value) != true)) {
                    this.WindowsUserField = value;
                    this.RaisePropertyChanged("WindowsUser");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProgramsData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class ProgramsData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceCheckData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class LicenceCheckData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class LicenceData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserRelationData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.BackendService")]
    [System.SerializableAttribute()]
    internal class UserRelationData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
