using System.Collections.Generic;
using Zennelia.Webservice.Controller.ServiceReference;

namespace Zennelia.Webservice.Controller.Clients
{
    /// <summary>
    /// Client of the client message service.
    /// </summary>
    public class ClientMessage
    {
        public IEnumerable<ClientMessageData> GetClientMessages(int customerNumber, bool english)
        {
            using (var client = new ServiceClient())
            {
                // Nothing is caught: a WebException, or an answer that is not this XML, reaches
                // the caller. The english flag is sent as "true" or "false".
                return client.Get<List<ClientMessageData>>("clientmessages?customer=" + customerNumber + "&english=" + (english ? "true" : "false"));
            }
        }
    }
}
