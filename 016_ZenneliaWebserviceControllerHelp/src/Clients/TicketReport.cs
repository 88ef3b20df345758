using System.Collections.Generic;
using System.Net;
using Zennelia.Webservice.Controller.Helper;
using Zennelia.Webservice.Controller.ServiceReference;

namespace Zennelia.Webservice.Controller.Clients
{
    /// <summary>
    /// Client of the ticket service.
    /// </summary>
    public class TicketReport
    {
        /// <summary>
        /// Sends the service organizer's report files for this customer.
        /// </summary>
        public void SendFSOreport(List<AttachmentData> attachments)
        {
            var request = new FsoReportRequest { CustomerNumber = CustomerData.GetCustomerNumber(), Attachments = attachments };

            using (var client = new ServiceClient())
            {
                if (client.Post("fsoreport", request) != "true")
                {
                    throw new WebException("The report was not accepted.");
                }
            }
        }
    }
}
