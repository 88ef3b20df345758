namespace Zennelia.Webservice.Controller.ServiceReference
{
    /// <summary>
    /// A titled text of a bug report as sent to the service.
    /// </summary>
    public class BugReportAction
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
