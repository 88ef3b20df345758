using System.Collections.Generic;

namespace Zennelia;

/// <summary>
/// A main release and the side releases installed next to it.
/// </summary>
public class SideInstallationData
{
    public string ReleaseName { get; set; }

    public List<string> SideInstallationReleaseNames { get; set; } = new List<string>();
}
