using Zennelia.Webservice.Controller.ServiceReference;

namespace Zennelia.Webservice.Controller
{
    public static class Client2Service
    {
        /// <summary>
        /// A new client of the given service, or null when the web service cannot be reached.
        /// </summary>
        public static object GetClient(ClientServiceType serviceType)
        {
            if (!ServiceClient.IsReachable())
            {
                return null;
            }

            switch (serviceType)
            {
                case ClientServiceType.BugReport:
                    return new Clients.BugReport();
                case ClientServiceType.ClientMessage:
                    return new Clients.ClientMessage();
                case ClientServiceType.TicketReport:
                    return new Clients.TicketReport();
                default:
                    return null;
            }
        }
    }
}
