namespace Zennelia.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.ServiceModel;
    using System.Xml;
    using Zennelia.Licensing.Common;
    using Zennelia.Licensing.ServiceReference;
    using Microsoft.Win32;

    /// <summary>
    /// Static class to create a singleton of the WCF Connection to our WebService.
    /// </summary>
    internal static class Connection
    {
        #region Variables
        /// <summary>
        /// Holds the Singleton for our Client for WCF.
        /// </summary>
        private static LicenceBackendServiceClient _client;

        /// <summary>
        /// Default servers during installation.
        /// </summary>
        private static readonly List<string> ServersDefault = new List<string>
        {
            "lic1.licence-server.example"
        };

        /// <summary>
        /// The servers to contact.
        /// </summary>
        internal static List<string> Servers = ServersDefault;

        /// <summary>
        /// Address for our webservice,.
        /// </summary>
        private const string AddressWebserviceTemplate = "https://{0}:{1}/LicenceBackendService.svc";
        /// <summary>
        /// Only CheckSystemProxy uses this template, and only with the first server in the list.
        /// </summary>
        internal const string AddressTemplateWebsite = "https://{0}";

        /// <summary>
        /// The available ports.
        /// Each server is tried on these ports in the given order.
        /// </summary>
        private static readonly int[] AvailablePortsSecure = new[]
        {
            443,  // https    
            8443  // for some reson 8080 got blocked
        };

        /// <summary>
        /// Holds the endpoint address for our Connection.
        /// </summary>
        private static string _endpointAddress;

        /// <summary>
        /// Holds the user name to be used with proxy.
        /// </summary>
        private static string _proxyUser;

        /// <summary>
        /// Holds the user password to be used with proxy
        /// </summary>
        private static string _proxyPw;

        /// <summary>
        /// Defines if we are using a proxy server.
        /// </summary>
        private static bool _usingProxy;

        /// <summary>
        /// Defines if proxy server needs auth when connecting.
        /// </summary>
        private static bool _usingProxyCreds;

        /// <summary>
        /// The proxy port
        /// </summary>
        private static int _proxyPort;

        /// <summary>
        /// The proxy address
        /// </summary>
        private static string _proxyAddress;

        /// <summary>
        /// Gets the used binding for insecure communication.
        /// </summary>
        private static BasicHttpBinding BindingInsecure
        {
            get
            {
                // A new binding is built on every read, and each read queries the registry again
                // through GetProxy.
                var binding = new BasicHttpBinding
                {
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                    // We should fetch that one in 60s - not matter what... we're gonna crach or return.
                    SendTimeout = TimeSpan.FromSeconds(60),
                    ReceiveTimeout = TimeSpan.FromSeconds(60),
                    // We should NO autodetect proxy settings.
                    UseDefaultWebProxy = false,
                    MaxBufferPoolSize = Int32.MaxValue,
                    CloseTimeout = TimeSpan.FromSeconds(60),
                    ReaderQuotas = new XmlDictionaryReaderQuotas
                    {
                        // We have large LRs so we need transfere of all.
                        MaxArrayLength = Int32.MaxValue,
                        // No limitations on transfere here.
                        MaxBytesPerRead = Int32.MaxValue
                    }
                };

                // GetProxy also fills the proxy address, port and credential fields as a side
                // effect, and GetClientByPort uses them afterwards.
                if (GetProxy())
                {
                    // Fix in case server is within local network.
                    binding.BypassProxyOnLocal = true;

                    // use custom proxy instead.
                    binding.UseDefaultWebProxy = true;

                    // We are having troubles transimitting files through proxy server.
                    // Those troucbles disappeare if we buffer the input/output.
                    // A BadGateWayException occures after roughly 440Kb if we are unbuffered.
                    // Changing this means, that we double the amount of roundtrips (!!! i.e. twice as slow) on all methods.
                    _usingProxy = true;
                    // _usingProxy is only ever set to true here and is never reset, so it stays
                    // true for the rest of the process.
                    binding.TransferMode = TransferMode.Buffered;
                }

                // Loop back.
                return binding;
            }
        }

        /// <summary>
        /// Gets the used binding for secure communication.
        /// </summary>
        private static BasicHttpBinding BindingSecure
        {
            get
            {
                var binding = new BasicHttpBinding
                {
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                    // We should fetch that one in 60s - not matter what... we're gonna crach or return.
                    SendTimeout = TimeSpan.FromSeconds(60),
                    ReceiveTimeout = TimeSpan.FromSeconds(60),
                    // We should NO autodetect proxy settings.
                    UseDefaultWebProxy = false,
                    MaxBufferPoolSize = Int32.MaxValue,
                    CloseTimeout = TimeSpan.FromSeconds(60),
                    ReaderQuotas = new XmlDictionaryReaderQuotas
                    {
                        // We have large LRs so we need transfere of all.
                        MaxArrayLength = Int32.MaxValue,
                        // No limitations on transfere here.
                        MaxBytesPerRead = Int32.MaxValue
                    },
                    Security = new BasicHttpSecurity
                    {
                        Mode = BasicHttpSecurityMode.Transport
                    }
                };

                if (GetProxy())
                {
                    // Fix in case server is within local network.
                    binding.BypassProxyOnLocal = true;

                    // use custom proxy instead.
                    binding.UseDefaultWebProxy = true;

                    // We are having troubles transimitting files through proxy server.
                    // Those troucbles disappeare if we buffer the input/output.
                    // A BadGateWayException occures after roughly 440Kb if we are unbuffered.
                    // Changing this means, that we double the amount of roundtrips (!!! i.e. twice as slow) on all methods.
                    _usingProxy = true;
                    binding.TransferMode = TransferMode.Buffered;
                }

                // Loop back.
                return binding;
            }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// Initializes static members of the <see cref="Connection"/> class.
        /// </summary>
        static Connection()
        {
            // This runs once, before first use. Later edits to the server file are not picked up
            // until the process restarts.
            ReadServerList();
        }

        #endregion

        #region Data
        /// <summary>
        /// Returns the fitting binding for usual or secure conncetion.
        /// </summary>
        /// <param name="endpointAdress">The endpoint address.</param>
        /// <returns>The binding to use.</returns>
        private static BasicHttpBinding GetBinding(string endpointAdress)
        {
            // The webservice template always starts with https, so GetClient always gets the
            // transport-secured binding.
            if (!endpointAdress.Contains("https"))
            {
                return BindingInsecure;
            }

            return BindingSecure;
        }

        /// <summary>
        /// load a potential serverlist if we gt one
        /// </summary>
        private static void ReadServerList()
        {
            try
            {
                // No file means the built-in default list is used.
                if (!File.Exists(Zennelia.Environment.GetLicenceServerFile()))
                {
                    Servers = ServersDefault;
                    return;
                }

                var data = File.ReadAllLines(Zennelia.Environment.GetLicenceServerFile());
                // A file with fewer than two lines is treated as having no list. A single enabled
                // line still falls back to the default.
                if (data.Length < 2)
                {
                    Servers = ServersDefault;
                    return;
                }

                Servers = new List<string>();
                // Each line is "name,flag". For example, "srvA,1" is added, while "srvA,0", "srvA"
                // or "srvA,x" are skipped. A name containing a comma splits into three parts and
                // is skipped too.
                foreach (var s in data)
                {
                    // split between name and enabled or not
                    var a = s.Split(',');
                    int b;
                    if (a.Length == 2 && int.TryParse(a[1], out b) && b == 1)
                    {
                        Servers.Add(a[0]);
                    }
                }

                // If no line is enabled, the code falls through to the default list, so Servers is
                // never left empty.
                if (Servers.Any())
                {
                    // all good :-)
                    return;
                }
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.WARNING, ex.ToString());
            }
            // we could not read a service list or it is empty
            Servers = ServersDefault;
        }

        /// <summary>
        /// Querries registry for proxy information and returns wether or not a valid/usable proxy server was found.
        /// </summary>
        /// <returns>Whether or not a proxy was found in registry.</returns>
        /// <remarks>
        /// If the setting has a proxy set but not port, we're gonna just ignore the insufficent value. Different implementaion would clash with our testing results.
        /// </remarks>
        private static bool GetProxy()
        {
            try
            {
                var proxy = ReadProxy();
                if (!string.IsNullOrEmpty(proxy))
                {
                    // Credentials are read only when a proxy value exists. An empty user name
                    // means no proxy authentication is used.
                    var proxyUser = Zennelia.Common.Registry.GetProxyData(Registry.LocalMachine, "DownloadProxyUsername");
                    var proxyPw = Zennelia.Common.Registry.GetProxyData(Registry.LocalMachine, "DownloadProxyPassword");
                    
                    if (!string.IsNullOrEmpty(proxyUser))
                    {
                        _usingProxyCreds = true;
                        _proxyUser = proxyUser;
                        _proxyPw = proxyPw;
                    }

                    // Proxy is of format "host:port"
                    var proxyArry = proxy.Split(':');
                    // For example, "proxy.local:3128" gives address proxy.local and port 3128. A
                    // value with no port, or with extra colons, returns false. A non-numeric port
                    // throws, is logged, and also returns false, but the credential fields have
                    // already been set by then.
                    if (proxyArry.Length == 2)
                    {
                        _proxyAddress = proxyArry[0];
                        _proxyPort = Int32.Parse(proxyArry[1]);
                        Logging.Log(LogType.DEBUG, "Using proxy:: " + _proxyAddress + ":" + _proxyPort);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.WARNING, ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Reads the proxy from registry.
        /// </summary>
        /// <returns>The proxy server address within registry.</returns>
        private static string ReadProxy()
        {
            return Zennelia.Common.Registry.GetProxyData(Registry.LocalMachine, "DownloadProxy");
        }
        #endregion

        #region Interactions


        /// <summary>
        /// Will return an Accessible Client by chance of one we definetly connect to.
        /// </summary>
        /// <returns>
        /// An Accessible (meaning connecting on given port as far as possible) Client.
        /// </returns>
        /// <remarks>
        /// We will address one server by chance and try the others until one is reachable.
        /// </remarks>
        internal static LicenceBackendServiceClient GetClient()
        {
            try
            {
                // The cached client is returned without testing it again. The first successful
                // connection is reused for the life of the process.
                if (_client != null)
                {
                    return _client;
                }

                // Initialize our already calculated positions by index (Initializes for easy use in tihs scope).
                var calculatedPositions = new List<int>();

                // Loop until a server is reachable or all servers were tried.
                do
                {
                    // A fresh Random is created on each pass. Repeated indexes just loop again,
                    // and the loop ends once every index has been tried. Servers is never empty
                    // after ReadServerList.
                    var indexOfServcie = new Random().Next(0, Servers.Count);

                    // Server already tried?
                    if (!calculatedPositions.Contains(indexOfServcie))
                    {
                        calculatedPositions.Add(indexOfServcie);
                        // A null result means every port of that server failed, so the loop goes
                        // on to another server.
                        _client = CreateClient(indexOfServcie);
                    }
                }
                while (_client == null && calculatedPositions.Count < Servers.Count);

                if (_client != null)
                {
                    return _client;
                }
            }
            catch (FaultException faultex)
            {
                Logging.Log(LogType.ERROR, "GetClient(): " + faultex);
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.ERROR, "GetClient(): " + ex);
            }

            // Reached when no server answered on any port or when an exception escaped. Callers
            // must handle null.
            Logging.Log(LogType.DEBUG, "Connection failed to every available port: " 
                + System.Environment.NewLine +  string.Join(System.Environment.NewLine, AvailablePortsSecure));

            return null;
        }

        /// <summary>
        /// Tries all available ports of the given server and returns the first client that is available.
        /// </summary>
        /// <param name="serverIndex">The index of the server.</param>
        /// <returns>Returns a connection if one is active and null, if no port is available. </returns>
		private static LicenceBackendServiceClient CreateClient(int serverIndex)
        {
            // Ports are tried in array order, 443 then 8443. The first port whose connectivity
            // check returns true wins.
            foreach (var port in AvailablePortsSecure)
            {
                bool available;
                // GetClientByPort also writes _client itself. The value assigned here is the final
                // one for this attempt.
                _client = GetClientByPort(string.Format(AddressWebserviceTemplate, Servers[serverIndex], port), out available);

                if (available)
                {
                    return _client;
                }
            }

            return null;
        }

        /// <summary>
        /// Surpassing Exceptions threw my WCF fundamental code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static LicenceBackendServiceClient GetClientByPort(string endpointAddress, out bool available)
        {
            // Stays false unless CheckConnectivity explicitly returns true. Any exception leaves
            // it false.
            available = false;

            try
            {
                _endpointAddress = endpointAddress;

                // This is for sure.
                System.Net.ServicePointManager.Expect100Continue = false;
                var endpoint = new EndpointAddress(_endpointAddress);

                // Create Client using Endpoint and Address.
                _client = new LicenceBackendServiceClient(GetBinding(_endpointAddress), endpoint);
                Logging.Log(LogType.DEBUG, "Using proxy: " + _usingProxy);
                Logging.Log(LogType.DEBUG, "EndpointAddress: " + _endpointAddress);

                // Needing prozy auth?
                if (_usingProxy && _usingProxyCreds)
                {
                    // The process-wide default proxy is replaced only when credentials exist. This
                    // affects every later WebRequest in the process, not only this client.
                    var prozyData = new System.Net.WebProxy(_proxyAddress, _proxyPort);

                    if (_usingProxyCreds)
                    {
                        prozyData.Credentials = new System.Net.NetworkCredential(_proxyUser, _proxyPw);
                    }

                    System.Net.WebRequest.DefaultWebProxy = prozyData;
                }

                // Checking access.
                available = _client.CheckConnectivity(Tools.GetCustomerNumber());
                // This is logged after the call whatever it returned. Only "available" reflects
                // the real outcome.
                Logging.Log(LogType.DEBUG, "Connection established");
            }
            catch (AccessViolationException exAccViol)
            {
                Logging.Log(LogType.ERROR, "GetClientByPort(): " + exAccViol);
            }
            catch (FaultException exFaultex)
            {
                Logging.Log(LogType.ERROR, "GetClientByPort(): " + exFaultex);
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.ERROR, "GetClientByPort(): " + ex);
            }

            // We should not work wit any - will lead to nonsense if connection is gone.
            if (available)
            {
                return _client;
            }

            return null;
        }

        /// <summary>
        /// Checks wether or not the system's proxy could work out.
        /// </summary>
        /// <returns>A string containing potential issues of system's current proxy settings or nothing, if none were found.</returns>
        public static string CheckSystemProxy()
        {
            try
            {
                // Reads a non-public property through reflection. If the runtime does not expose
                // it, the method returns an empty string.
                var pi = System.Net.WebRequest.DefaultWebProxy.GetType().GetProperty("WebProxy",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                if (pi == null)
                {
                    return string.Empty;
                }

                var prozyData = (System.Net.WebProxy)pi.GetValue(System.Net.WebRequest.DefaultWebProxy, null);

                // Search in settings for our proxy - compared lowercase as it does not matter.
                var readProxy = ReadProxy().ToLower();

                if (prozyData != null && prozyData.Address != null && !string.IsNullOrEmpty(prozyData.Address.ToString()))
                {
                    var prozyValue = prozyData.Address.ToString().ToLower();

                    // Proxy data might be wrong - not custom proxy -> Or we should not use a proxy....
                    var customProxy = prozyValue.Contains(readProxy);

                    // Now the tough part: We will request our server... if we get a proxy auth request without proxy defined in settings, we get ther forst case....
                    var authRequired = false;
                    try
                    {
                        // Only the first server is probed, through the default proxy. Only a 407
                        // response sets authRequired; any other failure is ignored.
                        var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(string.Format(AddressTemplateWebsite, Servers[0])));
                        ((System.Net.HttpWebResponse)request.GetResponse()).Close();
                    }
                    catch (System.Net.WebException webEx)
                    {
                        var response = webEx.Response as System.Net.HttpWebResponse;
                        if (response != null && response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            authRequired = true;
                        }
                    }

                    // Compile retruntext:
                    string returntext;
                    if (!customProxy)
                    {
                        returntext = string.Format(Properties.Resources.ProxyNotSet, prozyValue);

                        if (authRequired)
                        {
                            returntext += System.Environment.NewLine + Properties.Resources.AuthenticationRequired;
                        }

                    }
                    else
                    {
                        returntext = string.Format(Properties.Resources.CheckProxy, prozyValue);

                        if (authRequired)
                        {
                            returntext += System.Environment.NewLine + Properties.Resources.AuthenticationRequired;
                        }
                    }

                    return returntext;
                }
                else
                {
                    // We should have none set....
                    if (!string.IsNullOrEmpty(readProxy))
                    {
                        // A proxy is configured in the registry, but the system has none.
                        return Properties.Resources.ProxyNotSetNoSystem;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.ERROR, ex.ToString());
            }

            // An empty string means either no issue was found or an error was logged.
            return string.Empty;
        }
        #endregion
    }
}
