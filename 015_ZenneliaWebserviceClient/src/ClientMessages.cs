/*
 * Fetches the client messages for a customer number through a web service client that is obtained
 * once in the constructor. GetClientMessages returns null, not an empty list, when no client was
 * obtained, so callers must check for null.
 */
using System.Collections.Generic;
using System.Linq;
using Zennelia.Webservice.Controller;
using Zennelia.Webservice.Controller.Clients;

namespace Zennelia.Webservice.Client
{
    public class ClientMessages
    {
        #region delegates

        public delegate void GetMessagesCompletedEventHandler(List<ClientMessageData> messages);

        #endregion

        private readonly ClientMessage _client;

        public ClientMessages()
        {
            _client = (ClientMessage) Client2Service.GetClient(ClientServiceType.ClientMessage);
        }

        public List<ClientMessageData> GetClientMessages(int customerNumber, bool english)
        {
            if (_client == null)
            {
                return null;
            }

            return _client.GetClientMessages(customerNumber, english).ToList();
        }
    }
}
