/*
 * Describes an installable component: its install and uninstall keys, options, conditions,
 * required framework and minimum version, plus queries for its local file and installed state.
 */
namespace SelroVo.Models
{
    public interface IComponent
    {
        int EstimatedTime { get; set; }
        string InstallationAdapterOption { get; set; }
        string UninstallKey { get; set; }
        bool Obsolete { get; set; }
        string InstallOptions { get; set; }
        int InternalIndex { get; set; }
        int TypeIndex { get; set; }
        /// <summary>
        /// An int rather than a bool, so it can hold more than two states.
        /// </summary>
        int InstallRequired { get; set; }
        string InstallCondition { get; set; }
        string Installkey { get; set; }
        string InstallObject { get; set; }
        string Name { get; set; }
        string Framework { get; set; }
        bool ForceUpdate { get; set; }
        System.Version MinVersion { get; set; }
        string DisplayName { get; set; }
        bool AutoInstall { get; set; }
        string GetLocalFile();
        bool IsInstalled();
        bool OlderVersionInstalled();
        System.Version GetLatestInstalledVersion();
    }
}
