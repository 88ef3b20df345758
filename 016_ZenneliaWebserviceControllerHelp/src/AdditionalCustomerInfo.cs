namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// System details of the customer's machine sent with reports and customer data.
    /// </summary>
    public class AdditionalCustomerInfo
    {
        public string OperatingSystem { get; set; }

        public bool Is64Bit { get; set; }

        public string VideoCard { get; set; }

        public string Antivirus { get; set; }

        public string Printer { get; set; }

        public string BasePath { get; set; }

        public string UserPath { get; set; }

        public string TmpPath { get; set; }
    }
}
