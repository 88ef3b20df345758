namespace Zennelia.Licensing.Common.LocalNetworkServiceReference {
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
        public class LocalLicenceBackendServiceClient : System.ServiceModel.ClientBase<Zennelia.Licensing.Common.LocalNetworkServiceReference.ILocalLicenceBackendService>, ILocalLicenceBackendService {
            
            /// <remarks/>
            public LocalLicenceBackendServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                    base(binding, remoteAddress) {
            }
            
            /// <remarks/>
            public Result LicenceAvailable(LicenceData data) {
                return base.Channel.LicenceAvailable(data);
            }
            
            /// <remarks/>
            public void ReleaseLicence(LicenceData data) {
                base.Channel.ReleaseLicence(data);
            }
            
            /// <remarks/>
            public void ReleaseLicenceWithFCC(LicenceData data) {
                base.Channel.ReleaseLicenceWithFCC(data);
            }
            
            /// <remarks/>
            public System.Collections.Generic.List<LicenceCheckData> GetLicenceChecks() {
                return base.Channel.GetLicenceChecks();
            }
        }
}
