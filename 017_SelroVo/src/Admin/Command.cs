/*
 * Collects the command-line switches of the Admin namespace, each a lowercase word with a leading
 * hyphen, for deleting files, registering, reinstalling, patching, copying, uninstalling and
 * installing components.
 */
namespace SelroVo.Admin
{
    public static class Command
    {
        public const string Deletefile = "-deletefile";
        public const string Register = "-register";
        public const string RegisterSideRelease = "-registersiderelease";
        public const string Reinstallfrilobase = "-reinstallfrilobase";
        public const string ReleaseCommand = "-release";
        public const string Folder = "-folder";
        /// <summary>
        /// These side-installation switches begin with the text of -release and -folder, so a plain
        /// prefix test for those shorter switches also matches them and must be done after the
        /// longer ones.
        /// </summary>
        public const string ReleaseCommandSideInstallation = "-releasesideinstallation";
        public const string FolderSideInstallation = "-foldersideinstallation";
        public const string Patch = "-patch";
        public const string Copy = "-copy";
        public const string Autoexec = "-autoexec";
        public const string Readpreviousinstallationprogress = "-readpreviousinstallationprogress";
        public const string Actionlist = "-actionlist";
        public const string Installcomponents = "-installcomponents";
        public const string UninstallCommand = "-uninstall";
        public const string Uninstallfrilo = "-uninstallfrilo";
        public const string Uninstallprograms = "-uninstallprograms";
        public const string InstallDcFoundation = "-installdcfoundation";
        public const string InstallDcSoil = "-installdcsoil";
    }
}
