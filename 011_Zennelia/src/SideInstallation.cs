/*
 * Records in the stored installation configuration which side releases belong to which main
 * release, matching names without regard to case. Each method loads the configuration through
 * InstallationConfiguration.Deserialize. The add and remove methods change the loaded
 * SideInstallations list and save it back with Serialize, while the other methods only query it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zennelia;

public static class SideInstallation
{
    public static bool GetSideInstallationsForReleaseName(string releaseName, out IEnumerable<string> sideInstallationReleaseNames)
    {
        // The out value is set to an empty list first, so callers get a non-null sequence even
        // when the method returns false.
        sideInstallationReleaseNames = new List<string>();
        var availableInstallations = GetAvailableSideInstallations();
        var data = availableInstallations.FirstOrDefault(c => c.ReleaseName.ToLower() == releaseName.ToLower());
        if (data == null)
        {
            return false;
        }
        sideInstallationReleaseNames = data.SideInstallationReleaseNames;
        return true;
    }

    public static bool CanUninstall(string sideReleaseName)
    {
        var availableInstallations = GetAvailableSideInstallations();
        // Counts the main releases whose lists contain this side release. If two releases share
        // it, the count is 2 and the method returns false; it returns true only when one release
        // or none uses it.
        var count = availableInstallations.Count(c => c.SideInstallationReleaseNames.Contains(sideReleaseName, System.StringComparer.OrdinalIgnoreCase));
        return count < 2;
    }

    public static void AddSideInstallation(string releaseName, string sideReleaseName)
    {
        var config = InstallationConfiguration.Deserialize();
        var availableInstallations = config.SideInstallations;
        var data = availableInstallations.FirstOrDefault(c => c.ReleaseName.ToLower() == releaseName.ToLower());
        if(data != null)
        {
            // Adds the side name only if it is not already there, ignoring case, so each release
            // lists a side release at most once.
            if (!data.SideInstallationReleaseNames.Contains(sideReleaseName, System.StringComparer.OrdinalIgnoreCase))
            {
                data.SideInstallationReleaseNames.Add(sideReleaseName);
            }
        }
        else
        {
            // The first side release for a main release with no entry creates that entry.
            availableInstallations.Add(new SideInstallationData
            {
                ReleaseName = releaseName,
                SideInstallationReleaseNames = new List<string>()
                {
                    sideReleaseName
                }
            });
        }
        config.Serialize();
    }

    public static void RemoveSideInstallation(string releaseName, string sideReleaseName)
    {
        var config = InstallationConfiguration.Deserialize();
        var availableInstallations = config.SideInstallations;
        var data = availableInstallations.FirstOrDefault(c => c.ReleaseName.ToLower() == releaseName.ToLower());
        if(data != null)
        {
            if (data.SideInstallationReleaseNames.Contains(sideReleaseName, System.StringComparer.OrdinalIgnoreCase))
            {
                data.SideInstallationReleaseNames.RemoveAll(c => c.Equals(sideReleaseName, System.StringComparison.OrdinalIgnoreCase));
            }
            // An entry left with no side releases is removed from the configuration completely.
            if (!data.SideInstallationReleaseNames.Any())
            {
                availableInstallations.Remove(data);
            }
            // Nothing is saved when the main release has no entry.
            config.Serialize();
        }
    }

    public static List<SideInstallationData> GetAvailableSideInstallations()
    {
        var config = InstallationConfiguration.Deserialize();
        return config.SideInstallations;
    }

    public static bool HasSideInstallation(string releaseName)
    {
        var availableInstallations = GetAvailableSideInstallations();
        return availableInstallations.Any(c => c.ReleaseName.ToLower() == releaseName.ToLower());
    }

    public static bool IsSideInstallation(string sidereleaseName)
    {
        var availableInstallations = GetAvailableSideInstallations();
        return availableInstallations.Any(c => c.SideInstallationReleaseNames.Contains(sidereleaseName, System.StringComparer.OrdinalIgnoreCase));
    }
}
