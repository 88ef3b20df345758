namespace Zennelia.Licensing.Common.LocalNetworkServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LocalNetworkServiceReference.ILocalLicenceBackendService")]
    public interface ILocalLicenceBackendService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILocalLicenceBackendService/LicenceAvailable", ReplyAction="http://tempuri.org/ILocalLicenceBackendService/LicenceAvailableResponse")]
        Zennelia.Licensing.Common.LocalNetworkServiceReference.Result LicenceAvailable(Zennelia.Licensing.Common.LocalNetworkServiceReference.LicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILocalLicenceBackendService/ReleaseLicence", ReplyAction="http://tempuri.org/ILocalLicenceBackendService/ReleaseLicenceResponse")]
        void ReleaseLicence(Zennelia.Licensing.Common.LocalNetworkServiceReference.LicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILocalLicenceBackendService/ReleaseLicenceWithFCC", ReplyAction="http://tempuri.org/ILocalLicenceBackendService/ReleaseLicenceWithFCCResponse")]
        void ReleaseLicenceWithFCC(Zennelia.Licensing.Common.LocalNetworkServiceReference.LicenceData data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILocalLicenceBackendService/GetLicenceChecks", ReplyAction="http://tempuri.org/ILocalLicenceBackendService/GetLicenceChecksResponse")]
        System.Collections.Generic.List<Zennelia.Licensing.Common.LocalNetworkServiceReference.LicenceCheckData> GetLicenceChecks();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceCheckResult", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.LocalLicenceServer")]
    public enum LicenceCheckResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Available = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoFreeLicence = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotReachable = 100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WorkplaceCountExceeded = 1000,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceState", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.LocalLicenceServer")]
    public enum LicenceState : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pending = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 2,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.LocalLicenceServer")]
    [System.SerializableAttribute()]
    public class LicenceData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HashIdentifierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<int> LicenceOptionsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MachineNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PrgKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProgramNameField;
        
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
        public string HashIdentifier {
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
        public System.Collections.Generic.List<int> LicenceOptions {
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
        public string MachineName {
            get {
                return this.MachineNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MachineNameField, value) != true)) {
                    this.MachineNameField = value;
                    this.RaisePropertyChanged("MachineName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PrgKey {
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
        public string ProgramName {
            get {
                return this.ProgramNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ProgramNameField, value) != true)) {
                    this.ProgramNameField = value;
                    this.RaisePropertyChanged("ProgramName");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="Result", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.LocalLicenceServer")]
    [System.SerializableAttribute()]
    public class Result : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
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
        public int AvailableLicencesForProgram {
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
        public LicenceCheckResult CheckResult {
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
        public System.Collections.Generic.List<string> ReservedDongleAndSingleLicences {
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
        public System.Collections.Generic.List<string> ReservedWeblicences {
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
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenceCheckData", Namespace="http://schemas.datacontract.org/2004/07/Zennelia.Licensing.LocalLicenceServer")]
    [System.SerializableAttribute()]
    public class LicenceCheckData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CheckDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ComputernameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PrgKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProgramField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LicenceState StateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ZenneliaIdField;
        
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
        public System.DateTime CheckDate {
            get {
                return this.CheckDateField;
            }
            set {
                if ((this.CheckDateField.Equals(value) != true)) {
                    this.CheckDateField = value;
                    this.RaisePropertyChanged("CheckDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Computername {
            get {
                return this.ComputernameField;
            }
            set {
                if ((object.ReferenceEquals(this.ComputernameField, value) != true)) {
                    this.ComputernameField = value;
                    this.RaisePropertyChanged("Computername");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PrgKey {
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
        public string Program {
            get {
                return this.ProgramField;
            }
            set {
                if ((object.ReferenceEquals(this.ProgramField, value) != true)) {
                    this.ProgramField = value;
                    this.RaisePropertyChanged("Program");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenceState State {
            get {
                return this.StateField;
            }
            set {
                if ((this.StateField.Equals(value) != true)) {
                    this.StateField = value;
                    this.RaisePropertyChanged("State");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZenneliaId {
            get {
                return this.ZenneliaIdField;
            }
            set {
                if ((object.ReferenceEquals(this.ZenneliaIdField, value) != true)) {
                    this.ZenneliaIdField = value;
                    this.RaisePropertyChanged("ZenneliaId");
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
}
