namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// A licensed program (key -1 for a plain support entry) as sent with the customer data.
    /// </summary>
    public class ProgramData
    {
        public int ProgramKey { get; set; }

        public string ProgramName { get; set; }

        public string ProgramVersion { get; set; }
    }
}
