using System.Net;

namespace Zennelia.InstallSync.Helper
{
    /// <summary>
    /// WebClient that uses the download proxy set in the registry.
    /// </summary>
    public class ZenneliaHttpClient : WebClient
    {
        public ZenneliaHttpClient()
        {
            // A proxy set in the registry takes precedence; credentials are added only when a user
            // name is set.
            string proxy = Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Registry.DownloadProxy);
            if (!string.IsNullOrEmpty(proxy))
            {
                WebProxy webProxy = new WebProxy(proxy);
                string user = Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Registry.DownloadProxyUsername);
                if (!string.IsNullOrEmpty(user))
                {
                    webProxy.Credentials = new NetworkCredential(user, Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Registry.DownloadProxyPassword));
                }
                Proxy = webProxy;
            }
            else if (Registry.GetProxyData(Microsoft.Win32.Registry.LocalMachine, Registry.NoSystemProxyCheck) == "1")
            {
                // A null proxy connects directly and bypasses the system proxy. Otherwise
                // WebClient keeps its default proxy.
                Proxy = null;
            }
        }
    }
}
