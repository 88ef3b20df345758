using System.Collections.Generic;

namespace Zennelia.Webservice.Controller.ServiceReference
{
    /// <summary>
    /// Body of "bugreport".
    /// </summary>
    public class BugReportRequest
    {
        public int ProgramKey { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// XmlSerializer writes FileData as base64; a null FileData sends no content.
        /// </summary>
        public AttachmentData Attachment { get; set; }

        public List<BugReportAction> Actions { get; set; }
    }

    /// <summary>
    /// Body of "fsoreport".
    /// </summary>
    public class FsoReportRequest
    {
        public int CustomerNumber { get; set; }

        /// <summary>
        /// The service gets whatever FileData the caller filled in each attachment.
        /// </summary>
        public List<AttachmentData> Attachments { get; set; }
    }

    /// <summary>
    /// Body of "customerinfo".
    /// </summary>
    public class CustomerInfo
    {
        public int CustomerNumber { get; set; }

        public string CustomerName { get; set; }

        public bool IsDemo { get; set; }

        public string ReleaseVersion { get; set; }

        /// <summary>
        /// Text as CustomerData gives it, not a DateTime, so no date format is imposed here.
        /// </summary>
        public string ReleaseDate { get; set; }

        public List<ProgramData> Programs { get; set; }

        public string DataAdministration { get; set; }

        public string Provider { get; set; }

        public string ServerName { get; set; }

        public string HwAcceleration { get; set; }

        public AdditionalCustomerInfo AdditionalCustomerInfo { get; set; }
    }

    /// <summary>
    /// Answer of "maysemalicence".
    /// </summary>
    public class SemaLicenceAnswer
    {
        /// <summary>
        /// Property names must match the answer's XML elements. A missing element leaves false and
        /// 0, so no permission and no number.
        /// </summary>
        public bool Allowed { get; set; }

        public int ZenneliaKnr { get; set; }
    }
}
