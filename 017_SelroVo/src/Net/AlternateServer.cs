using System;
using Microsoft.Win32;
using SelroVo.Registry;

namespace SelroVo.Net
{
    /// <summary>
    /// Another server in place of the product's download servers: the setting AlternateServer
    /// (Globals\Settings, HKCU before HKLM) names its root, e.g. "http://127.0.0.1:8090/". All
    /// download addresses of the product's servers then lead there, with the same paths.
    /// </summary>
    public static class AlternateServer
    {
        private const string RegItemAlternateServer = "AlternateServer";

        private static readonly string[] ProductServers = { "https://release.zennelia.example/", "https://www.zennelia.example/" };

        /// <summary>
        /// Reports at start whether an alternate server is set and whether it answers.
        /// </summary>
        public static void CheckRequired()
        {
            string server = GetServer();
            if (string.IsNullOrEmpty(server))
            {
                return;
            }

            if (DownloadFunctions.IsServerReachable())
            {
                Logging.Default.Info("Alternate download server: " + server);
            }
            else
            {
                Logging.Default.Warning("Alternate download server does not answer: " + server);
            }
        }

        /// <summary>
        /// The address on the alternate server when one is set; other addresses stay.
        /// </summary>
        internal static string Resolve(string address)
        {
            string server = GetServer();
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(address))
            {
                return address;
            }

            foreach (string productServer in ProductServers)
            {
                if (address.StartsWith(productServer, StringComparison.OrdinalIgnoreCase))
                {
                    return server.TrimEnd('/') + "/" + address.Substring(productServer.Length);
                }
            }

            return address;
        }

        private static string GetServer()
        {
            string server = Functions.GetRegValue(Constants.KeyZenneliaSettings, RegItemAlternateServer, RegistryHive.CurrentUser);
            return string.IsNullOrEmpty(server) ? Functions.GetRegValue(Constants.KeyZenneliaSettings, RegItemAlternateServer, RegistryHive.LocalMachine) : server;
        }
    }
}
