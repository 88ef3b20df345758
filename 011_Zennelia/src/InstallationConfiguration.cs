using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Zennelia;

/// <summary>
/// Book-keeping of the side installations, stored as XML in the install folder.
/// </summary>
public class InstallationConfiguration
{
    private const string FileName = "InstallationConfiguration.xml";

    public List<SideInstallationData> SideInstallations { get; set; } = new List<SideInstallationData>();

    private static string FilePath => Path.Combine(Environment.InstallPath, FileName);

    /// <summary>
    /// Reads the file; an empty configuration when there is none.
    /// </summary>
    public static InstallationConfiguration Deserialize()
    {
        var path = FilePath;
        if (!File.Exists(path))
        {
            return new InstallationConfiguration();
        }
        using (var stream = File.OpenRead(path))
        {
            return (InstallationConfiguration)new XmlSerializer(typeof(InstallationConfiguration)).Deserialize(stream);
        }
    }

    public void Serialize()
    {
        using (var stream = File.Create(FilePath))
        {
            new XmlSerializer(typeof(InstallationConfiguration)).Serialize(stream, this);
        }
    }
}
