using System;
using System.ServiceModel;
using Zennelia.Licensing.Common.LocalNetworkServiceReference;

namespace Zennelia.Licensing.Common
{
    /// <summary>
    /// Connection to the licence server of the local network, whose address is the Settings value
    /// LocalLicenceServer (HKCU, else HKLM).
    /// </summary>
    public static class Connection
    {
        /// <summary>
        /// Read under both HKCU and HKLM.
        /// </summary>
        internal const string SettingsKey = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";
        internal const string LocalServerSetting = "LocalLicenceServer";
        private const string AddressTemplate = "http://{0}:{1}/LocalLicenceBackendService.svc";
        private const int Port = 8734;

        /// <summary>
        /// One client is shared by all callers and replaced when the address changes or the channel
        /// leaves the Opened state.
        /// </summary>
        private static LocalLicenceBackendServiceClient _client;
        private static string _clientAddress;

        /// <summary>
        /// The opened client for the server at address ("" = the configured server); null when no
        /// server is configured or the client cannot be opened.
        /// </summary>
        public static LocalLicenceBackendServiceClient GetLocalNetworkClient(string address = "")
        {
            if (string.IsNullOrEmpty(address))
            {
                address = GetLocalServerAddress();
            }
            if (string.IsNullOrEmpty(address))
            {
                Logging.Log(LogType.WARNING, "No local licence server set");
                return null;
            }
            // A faulted or closed client, or one for another address, is rebuilt rather than
            // reused.
            if (_client != null && _clientAddress == address && _client.State == CommunicationState.Opened)
            {
                return _client;
            }

            try
            {
                var binding = new BasicHttpBinding { SendTimeout = TimeSpan.FromSeconds(30), ReceiveTimeout = TimeSpan.FromSeconds(30) };
                var client = new LocalLicenceBackendServiceClient(binding, new EndpointAddress(string.Format(AddressTemplate, address, Port)));
                client.Open();
                // The cache changes only after Open succeeds. If Open throws, the previous client
                // and address stay cached.
                _client = client;
                _clientAddress = address;
                return client;
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.ERROR, "GetLocalNetworkClient(): " + ex);
                return null;
            }
        }

        public static string GetLocalServerAddress()
        {
            // HKCU is checked first, so a per-user value overrides the machine value. An empty
            // HKCU value falls through to HKLM.
            foreach (var hive in new[] { Microsoft.Win32.Registry.CurrentUser, Microsoft.Win32.Registry.LocalMachine })
            {
                using (var key = hive.OpenSubKey(SettingsKey))
                {
                    // A missing key or value becomes "" through Convert.ToString(null).
                    var value = Convert.ToString(key?.GetValue(LocalServerSetting));
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }
            return "";
        }
    }
}
