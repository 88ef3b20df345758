namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// A message for the customer shown on the start page, with an optional link.
    /// </summary>
    public class ClientMessageData
    {
        public long Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Link { get; set; }

        public string LinkDetailText { get; set; }
    }
}
