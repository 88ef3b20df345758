/*
 * Holds one ticket report attachment: its display name, its path on disk and the IsPosFile flag.
 */
using Zennelia.Webservice.Controller;

namespace Zennelia.Webservice.Client
{
    public class ClientFile
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public bool IsPosFile { get; set; }
    }
}
