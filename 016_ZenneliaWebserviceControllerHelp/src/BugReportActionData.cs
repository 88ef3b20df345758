namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// One titled text of a bug report (user description, system information).
    /// </summary>
    public class BugReportActionData
    {
        public BugReportActionData(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }

        public string Message { get; }
    }
}
