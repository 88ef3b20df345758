using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Zennelia.Webservice.Controller.Helper;
using Zennelia.Webservice.Controller.ServiceReference;

namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// Customer data service: release information, SEMA licence question, current release.
    /// </summary>
    public class Common
    {
        public void SetCustomerReleaseInformation()
        {
            var info = new CustomerInfo
            {
                CustomerNumber = CustomerData.GetCustomerNumber(),
                CustomerName = CustomerData.GetCustomerName(),
                IsDemo = CustomerData.IsDemoUser(),
                ReleaseVersion = CustomerData.GetReleaseVersion(),
                ReleaseDate = CustomerData.GetReleaseVersionDate(),
                Programs = CustomerData.GetProgrammsData(new List<string>()),
                DataAdministration = CustomerData.GetDataAdministration(),
                Provider = CustomerData.GetProvider(),
                ServerName = CustomerData.GetServerName(),
                HwAcceleration = CustomerData.GetHwAcceleration(),
                AdditionalCustomerInfo = CustomerData.GetAdditionalCustomerInfo()
            };

            using (var client = new ServiceClient())
            {
                // The answer is ignored; only an exception reports failure.
                client.Post("customerinfo", info);
            }
        }

        public void SendCustomerInformationAsync()
        {
            // Runs on the thread pool, and every exception is swallowed, so the caller neither
            // waits nor fails.
            Task.Run(() =>
            {
                try
                {
                    SetCustomerReleaseInformation();
                }
                catch (Exception)
                {
                    // sent again on the next start
                }
            });
        }

        /// <summary>
        /// Asks the service whether the SEMA customer may request a licence; false when it cannot
        /// be asked.
        /// </summary>
        public bool MayRequestSEMALicence(string semaCustomerNumber, string postalcode, out int zenneliaKnr)
        {
            // Assigned first because the out parameter must also be set on the catch path; 0 means
            // no number.
            zenneliaKnr = 0;
            try
            {
                using (var client = new ServiceClient())
                {
                    // Both values are URL-escaped and null is sent as empty, e.g. "A 1" is sent as
                    // "A%201".
                    var answer = client.Get<SemaLicenceAnswer>("maysemalicence?sema=" + Uri.EscapeDataString(semaCustomerNumber ?? "")
                        + "&plz=" + Uri.EscapeDataString(postalcode ?? ""));
                    zenneliaKnr = answer.ZenneliaKnr;
                    return answer.Allowed;
                }
            }
            catch (WebException)
            {
                // Only WebException is caught. An answer that is not SemaLicenceAnswer XML throws
                // InvalidOperationException to the caller.
                return false;
            }
        }

        /// <summary>
        /// Label of the newest release for this customer, "" when unknown.
        /// </summary>
        public string GetCurrentRelease()
        {
            try
            {
                using (var client = new ServiceClient())
                {
                    // Trim drops surrounding whitespace such as a trailing newline of the text
                    // answer.
                    return client.Get("currentrelease?customer=" + CustomerData.GetCustomerNumber()).Trim();
                }
            }
            catch (WebException)
            {
                return "";
            }
        }

        public static void Update()
        {
            // Starts the updater and returns at once without waiting for it.
            Process.Start(Path.Combine(Zennelia.Environment.InstallPath, "SelvoTor", "SelvoTor.exe"), "/updaterelease");
        }
    }
}
