/*
 * Central registry key paths, registry value names, web base addresses, program and file names,
 * command-line switches, tab names, separators, colours, language identifiers and internet-check
 * levels shared across the program. The stored registry value names are what persists, so changing
 * one of these strings strands values written earlier. Settings and LocalServer write several of
 * these values out again as literals. A change here therefore does not reach those places, and the
 * two copies must be kept matching by hand.
 */
using System.Drawing;
using SelroVo.Properties;
namespace SelroVo
{
	public static class Constants
	{
		/// <summary>
		/// This is static readonly rather than const, so it is read from resources once, when the
		/// class is first initialized. It follows the UI culture current at that moment.
		/// </summary>
		public static readonly string AdminActionMessage = Resources.ExecutingAsAdmin;
		public const string WhiteSpace = " ";
		/// <summary>
		/// The base addresses end with a slash, so a file or folder name can be appended directly.
		/// </summary>
		public const string WebAddressReleaseBase = "https://release.zennelia.example/Release/";
		public const string WebAddressRelease = "https://release.zennelia.example/Release/Zennelia_German/";
		public const string WebAddressData = "https://www.zennelia.example/ZenneliaData/";
		public const string WebAddressLicense = "https://www.zennelia.example/ZenneliaLicenses/";
		public const string WebFolderZenneliaAddon = "ZenneliaAddon";
		public const string WebAddressZenneliaHomepage = "https://www.zennelia.example/tl_files/zennelia/download_ssv/Installation/";
		public const string KeySoftware = "Software";
		/// <summary>
		/// Key paths carry no hive; callers pass CurrentUser or LocalMachine. The Globals and
		/// Management keys are sub-keys of KeyZennelia and must stay under it.
		/// </summary>
		public const string KeyZennelia = "Software\\Valsatec + Beldevan GmbH";
		/// <summary>
		/// Settings.Check and Settings.CheckUserSettings spell these key paths out as literals, so
		/// the text here must stay identical to theirs.
		/// </summary>
		public const string KeyZenneliaDirectories = "Software\\Valsatec + Beldevan GmbH\\Globals\\Directories";
		public const string KeyZenneliaSettings = "Software\\Valsatec + Beldevan GmbH\\Globals\\Settings";
		public const string KeyZenneliaAdminSettings = "Software\\Valsatec + Beldevan GmbH\\Globals\\AdminSettings";
		public const string KeyZenneliaGlobals = "Software\\Valsatec + Beldevan GmbH\\Globals";
		public const string KeyZenneliaManagement = "Software\\Valsatec + Beldevan GmbH\\Management";
		/// <summary>
		/// The value names below are read and written under the keys above. The constant name does
		/// not always match the stored string: RegItemLayoutPath, for example, is stored as
		/// BasePath, and Settings.Check uses that literal.
		/// </summary>
		public const string RegItemDownloadLocal = "DownloadLocal";
		public const string RegItemDownloadSyncDefined = "DownloadSyncDefined";
		public const string RegItemDownloadLocalImported = "DownloadLocalImported";
		public const string RegItemDownloadLocalEnabled = "DownloadLocalEnabled";
		public const string RegItemDownloadLocalDisabledTemporary = "DownloadLocalDisabledTemporary";
		public const string RegItemInstall = "InstallPath";
		public const string RegItemPatchesResult = "PatchesResult";
		public const string RegItemPatchesMessage = "PatchesMessage";
		public const string RegItemPatchesAvailableSince = "PatchesAvailableSince";
		public const string RegItemCurrentInstallation = "current";
		public const string RegItemCurrentx86Installation = "currentx86";
		public const string RegItemCurrentInstallationExe = "ExePath";
		public const string RegItemRegisterFailed = "RegisterFailed";
		public const string RegItemPatchLastCheck = "PatchLastCheck";
		public const string RegItemHideProgramSelection = "StartFccDirectly";
		public const string RegItemDisableIntegrityOnStart = "DisableIntegrityCheckOnStart";
		public const string RegItemDisableUpdateNotifications = "UpdateNotifications";
		public const string RegItemLanguageUI = "LanguageShell";
		public const string RegItemLanguageOut = "LanguageOut";
		public const string RegItemLanguageAdmin = "LanguageAdmin";
		/// <summary>
		/// Holds one of the InternetCheck levels defined further down. CheckUserSettings writes 2
		/// here only when the value is absent.
		/// </summary>
		public const string RegItemInternetCheck = "InternetCheckStatus";
		public const string RegItemNoSystemProxyCheck = "NoSystemProxyCheck";
		public const string RegItemDownloadProxy = "DownloadProxy";
		public const string RegItemDownloadProxyPassword = "DownloadProxyPassword";
		public const string RegItemDownloadProxyUserName = "DownloadProxyUsername";
		public const string RegItemDownloadProxyPwCoded = "DownloadProxyPWCoded";
		public const string RegItemRootPath = "RootPath";
		public const string RegItemUserPath = "UserPath";
		public const string RegItemLayoutPath = "BasePath";
		public const string RegItemTempPath = "TmpPath";
		public const string RegItemLicenceDamaged = "LicenceDamaged";
		/// <summary>
		/// These are static fields, unlike the consts around them. Callers read their values at run
		/// time instead of having them compiled in.
		/// </summary>
		public static string RegItemLicenceShowDemoMessage = "ShowDemoMessage";
		public static string RegItemLicenceHideSemaDialog = "HideSemaDialog";
		public const string RegLicenseLogging = "LicenseLogging";
		public static string RegItemZenneliaAktuellRead = "ZenneliaAktuellRead";
		public const string RegInstallDcFoundation = "InstallDcFoundation";
		public const string RegInstallDcSoil = "InstallDcSoil";
		/// <summary>
		/// Both custom colours are fully opaque (alpha 255). ZenneliaGray is the predefined system
		/// gray.
		/// </summary>
		public static Color ZenneliaDarkBlue = Color.FromArgb(255, 0, 95, 170);
		public static Color ZenneliaOrange = Color.FromArgb(255, 246, 180, 0);
		public static Color ZenneliaGray = Color.Gray;
		public const string AssemblyToolRegAsm = "regasm.exe";
		public const string LabelFileInstallation = "Label.ID";
		public const string LabelFilePublic = "LabelRelease.ID";
		/// <summary>
		/// This is a format string: string.Format replaces {0}, so "Foo" gives
		/// "Foo_SideRelease.ID".
		/// </summary>
		public const string LabelFileSideInstallationPublic = "{0}_SideRelease.ID";
		public const string LabelFileInternal = "LabelRelease.ID.Intern";
		public const string LabelFileBeta = "LabelBeta.ID";
		public const string TeamviewerInstallFileName = "TeamViewerQS.ID";
		/// <summary>
		/// These switches start with a minus sign. The FSOArgument and update arguments further
		/// down start with a slash.
		/// </summary>
		public const string CommandDeleteCache = "-deleteCache";
		public const string CommandProxy = "-proxy";
		public const string CommandHKLM = "-hklm";
		public const string CommandSyncService = "-syncservice";
		public const string CommandInstallEdoc = "-edocinit";
		public const string CommandInstallZenneliaPDF = "-frilopdf";
		public const string CommandCheckZenneliaPDF = "-checkfrilopdf";
		public const string CommandAddZenneliaPDF = "-addfrilopdf";
		public const string CommandRemoveZenneliaPDF = "-removefrilopdf";
		public const string WindowsDefenderExclusion = "-windowsdefenderexclusion";
		public const string CommandSetWindowsServiceCreds = "-setservicepassword";
		public const string FSOArgumentTeamviewer = "/teamviewer";
		public const string FSOArgumentManagement = "/management";
		public const string FSOArgumentDatabase = "/database";
		public const string FSOArgumentLicense = "/license";
		public const string FSOArgumentSettings = "/settings";
		public const string FSOArgumentRelease = "/release";
		public const string FSOArgumentComponent = "/component";
		public const string FSOArgumentService = "/service";
		public const string FSOArgumentDownloadDemo = "/downloaddemoprojects";
		public const string FSOArgumentDownloadDemoFolders = "/downloaddemoprojectsfolders";
		public const string FSOArgumenInstallEdocWithZenneliaPDF = "/installedocfrilopdf";
		public const string FSOArgumenInstallFRILOPDFOnly = "/installfrilopdf";
		/// <summary>
		/// A second registry tree, independent of the KeyZennelia paths, with its own value names
		/// below.
		/// </summary>
		public const string RegItemNemGroup = "Dormebex Engineering Group";
		public const string RegKeyNemGroup = "Software\\Dormebex Engineering Group";
		public const string RegKeyNemGroupZennelia = "Software\\Dormebex Engineering Group\\Zennelia";
		public const string RegItemNemGroupZenneliaExe = "ZenneliaExe";
		public const string RegItemNemGroupZenneliaCmd = "ZenneliaCmd";
		public const string RegItemNemGroupZenneliaRelease = "ZenneliaRelease";
		public const string RegItemNemGroupZenneliaReleaseWithPatch = "ZenneliaReleaseWithPatch";
		public const string RegItemNemGroupZenneliaStart = "ZenneliaStart";
		public const string RegItemNemGroupZenneliaPlate = "ZenneliaPlate";
		public const string RegItemNemGroupZenneliaWall = "ZenneliaWall";
		public const string RegItemNemGroupZenneliaFoundation = "ZenneliaFoundation";
		public const string RegItemNemGroupFsn = "FSN";
		public const string RegItemNemGroupFsnArguments = "FSNArguments";
		public const string ProgramZenneliaPatch = "ZenneliaPatch.exe";
		public const string RegItemDefaultProgram = "DefaultProgram";
		public const string RegItemTempInstallFrom = "TempInstallFrom";
		public const string RegItemFSORequired = "FSORequired";
		public const string RegItemPatchStatus = "PatchStatus";
		public const string RegItemPatchPending = "PatchPending";
		public const string RegItemReleaseStatus = "ReleaseStatus";
		public const string RegItemReleasePending = "ReleasePending";
		public const string RegItemFSOStatus = "FSOStatus";
		public const string RegItemFSOPending = "FSOPending";
		public const string RegItemDCFoundationStatus = "DCFoundationStatus";
		public const string RegItemDCSoilstatus = "DCSoilStatus";
		public const string ProgramFCC = "FCC.exe";
		public const string ProgramPLT = "FLPLT.exe";
		public const string ProgramSCN = "FLSCN.exe";
		public const string ProgramFD = "FL.FD.exe";
		public const string ProgramFSN = "SelvoTor.exe";
		public const string ProgramInternalFSN = "ZenneliaInternalManager.exe";
		public const string PathFSN = "SelvoTor";
		public const string PathFSNInternal = "Zennelia.Internal.Manager";
		public const string FolderUser = "User";
		public const string FolderTemp = "Tmp";
		public const string FolderLayouts = "Layouts";
		/// <summary>
		/// Always the German name, whereas Settings.GetZenneliaProjectsDefault picks by culture.
		/// </summary>
		public const string FolderProjects = "Projekte";
		public const string ZenneliaSyncServiceMSI = "ZenneliaSyncService.msi";
		public const string ZenneliaSyncProgram = "Zennelia.InstallSync.exe";
		/// <summary>
		/// Holds the same text as FSOArgumentManagement.
		/// </summary>
		public const string ManagementArgumentForFsn = "/management";
		public const string TabRelease = "release";
		public const string TabDatabase = "database";
		public const string TabComponent = "component";
		public const string TabService = "service";
		public const string TabOverview = "overview";
		public const string TabLicense = "license";
		public const string TabSettings = "settings";
		public const string TabPrograms = "programs";
		public const string RegItemDecimalPoint = "OutputDecimalPoint";
		public const string RegItemSaveAs = "SaveAs";
		public const string RegItemUseTemplate = "UseTemplate";
		public const string RegItemOpenGLUseHardware = "UseOpenGlHwA";
		public const string RegItemOpenGLUseHardware106 = "UseOpenGlHwA106";
		public const string ComponentsFromWeb = "ComponentsDefault.xml";
		public const string ComponentsResourceFile = "ComponentsFromResources.xml";
		/// <summary>
		/// The marker file name that LocalServer.IsAllowed searches for; it writes the name there
		/// as a literal.
		/// </summary>
		public const string LocalServerCheckFile = "ZenneliaSync.Controlled.txt";
		public const string DefaultRootPath = "C:\\ZenneliaStatik";
		/// <summary>
		/// Joins registry path, value name and data into one InstallAction key. Settings.Check
		/// builds "&lt;key&gt;%RootPath%D:\\Data" this way.
		/// </summary>
		public const char AlternateSeperator = '%';
		public const char SeparatorBlank = ' ';
		public const char SeparatorMinus = '-';
		public const char SeparatorSemicolon = ';';
		/// <summary>
		/// The double-quote character.
		/// </summary>
		public const char PathApostrophe = '"';
		/// <summary>
		/// Windows locale identifiers. CheckUserSettings accepts only these five as stored language
		/// values and resets anything else to German.
		/// </summary>
		public const int LcidEnglish = 1033;
		public const int LcidGerman = 1031;
		public const int LcidItalian = 1040;
		public const int LcidPolish = 1045;
		public const int LcidFrench = 1036;
		/// <summary>
		/// Levels 0 to 2, stored under RegItemInternetCheck. The literal 2 that CheckUserSettings
		/// writes equals InternetCheckFull.
		/// </summary>
		public const int InternetCheckSuspended = 0;
		public const int InternetCheckPatches = 1;
		public const int InternetCheckFull = 2;
		public const string ReleaseUpdateArgument = "/updaterelease";
		public const string PatchUpdateArgument = "/updatepatch";
		public const string FsoUpdateArgument = "/updatefso";
		public const string CheckUpdatesArgument = "/checkupdates";
		/// <summary>
		/// Three consecutive integer identifiers that must stay distinct from one another.
		/// </summary>
		public const int UpdateCheckerRemoteUpdateMessageId = 1337;
		public const int UpdateCheckerStartUpdateMessageId = 1338;
		public const int UpdateCheckerCloseMessageId = 1339;
	}
}
