namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// The web services a client can be asked for.
    /// </summary>
    public enum ClientServiceType
    {
        BugReport,
        ClientMessage,
        TicketReport
    }
}
