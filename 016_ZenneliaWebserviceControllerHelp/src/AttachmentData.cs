namespace Zennelia.Webservice.Controller
{
    /// <summary>
    /// A file sent with a report: its local path, the name it is sent under and its content.
    /// </summary>
    public class AttachmentData
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public byte[] FileData { get; set; }
    }
}
