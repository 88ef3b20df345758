using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Zennelia.Webservice.Controller.ServiceReference;

namespace Zennelia.Webservice.Controller.Clients
{
    /// <summary>
    /// Client of the bug report service.
    /// </summary>
    public class BugReport : IDisposable
    {
        /// <summary>
        /// One ServiceClient for the object's lifetime; dispose the BugReport to free it.
        /// </summary>
        private readonly ServiceClient _client = new ServiceClient();

        /// <summary>
        /// Sends the report; false when the service did not accept it.
        /// </summary>
        public bool SendBugReport(int programKey, string message, AttachmentData attachment, List<BugReportActionData> actions)
        {
            // actions must not be null, because Select throws on it before anything is sent.
            var request = new BugReportRequest
            {
                ProgramKey = programKey,
                Message = message,
                Attachment = attachment,
                Actions = actions.Select(a => new BugReportAction { Title = a.Title, Message = a.Message }).ToList()
            };

            try
            {
                // Only the trimmed answer "true" counts. A WebException gives false, but other
                // errors, e.g. from serialization, reach the caller.
                return _client.Post("bugreport", request) == "true";
            }
            catch (WebException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
