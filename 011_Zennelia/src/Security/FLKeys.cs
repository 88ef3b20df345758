using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zennelia.Security
{
    /// <summary>
    /// Names and descriptions of the licence keys of a release, from its LicenceKey.xml:
    /// &lt;LicenceKeys&gt;&lt;Key Key="…" Name="…" Description="…" /&gt;&lt;/LicenceKeys&gt;.
    /// </summary>
    public static class FLKeys
    {
        public const string FileName = "LicenceKey.xml";

        /// <summary>
        /// The keys listed in the release folder's key file; null when the file is missing.
        /// </summary>
        public static List<LicenseItem> Read(string releaseFolder)
        {
            var path = Path.Combine(releaseFolder ?? string.Empty, FileName);
            if (!File.Exists(path)) return null;

            return XDocument.Load(path).Root.Elements("Key").Select(e => new LicenseItem
            {
                Key = (int)e.Attribute("Key"),
                Name = (string)e.Attribute("Name"),
                Description = (string)e.Attribute("Description")
            }).ToList();
        }
    }
}
