/*
 * Reads and repairs directory, language and internet-check settings kept in the registry. Check
 * runs when the machine-wide root path recorded in HKLM no longer exists. It asks for a new root
 * and has the elevated admin program write it to HKLM. It then moves the user's User, Tmp and
 * layout paths, and the database paths in the connection list XML, from the old root to the new
 * one. CheckUserSettings fills in missing defaults before exporting the licence. Smaller helpers
 * pick a default data root, classify a path's drive type and locate the connection list, falling
 * back to a cached copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SelroVo.Admin;
using SelroVo.Dialogs;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Properties;
using SelroVo.Registry;
using Microsoft.Win32;
namespace SelroVo
{
	public static class Settings
	{
		private const string FolderProjectsDefault = "Projekte";
		private const string FolderProjectsDefaultEN = "Projects";
		public const string FileNameConnectionlistXML = "Connections.XML";
		public static string GetZenneliaRootPathLm()
		{
			return Functions.GetRegValue(Constants.KeyZenneliaDirectories, Constants.RegItemRootPath, RegistryHive.LocalMachine);
		}
		public static string GetZenneliaLayoutPathCu()
		{
			return Functions.GetZenneliaCuDirectories(Constants.RegItemLayoutPath);
		}
		public static string GetZenneliaUserPathCu()
		{
			return Functions.GetZenneliaCuDirectories(Constants.RegItemUserPath);
		}
		public static string GetZenneliaTempPathCu()
		{
			return Functions.GetZenneliaCuDirectories(Constants.RegItemTempPath);
		}
		public static string GetZenneliaProjectsDefault()
		{
			// LCID 1031 is German. Every other culture gets the English folder name.
			if (System.Globalization.CultureInfo.CurrentCulture.LCID == 1031)
			{
				return "Projekte";
			}
			return "Projects";
		}
		public static string GetValidRootPath()
		{
			// This fallback is used only when neither the Documents folder nor the AppData folder
			// exists. Whichever path is chosen is created if missing.
			string text = Path.Combine("C:", "ZenneliaData");
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (Directory.Exists(folderPath))
			{
				text = Path.Combine(folderPath, "ZenneliaData");
				Settings.CheckDirExists(text);
				return text;
			}
			folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			if (Directory.Exists(folderPath))
			{
				text = Path.Combine(folderPath, "ZenneliaData");
				Settings.CheckDirExists(text);
				return text;
			}
			Settings.CheckDirExists(text);
			return text;
		}
		/// <summary>
		/// Failures are swallowed, so the caller can get back a path that still does not exist.
		/// </summary>
		private static void CheckDirExists(string path)
		{
			try
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch
			{
			}
		}
		public static DriveType CheckPathType(string path)
		{
			DriveType result;
			try
			{
				// A UNC path is compared with the UNC string that UNCPath.GetFromPath gives for
				// each drive name. The first drive whose string occurs in the path supplies the
				// type. If no drive matches, the path counts as Network.
				if (path.StartsWith("\\\\"))
				{
					DriveInfo[] drives = DriveInfo.GetDrives();
					for (int i = 0; i < drives.Length; i++)
					{
						DriveInfo driveInfo = drives[i];
						string text = Zennelia.Network.UNCPath.GetFromPath(driveInfo.Name);
						if (!string.IsNullOrEmpty(text) && path.Contains(text))
						{
							result = driveInfo.DriveType;
							return result;
						}
					}
					result = DriveType.Network;
				}
				else
				{
					// A local path takes the type of its root, so D:\\x uses D:\\. A relative or
					// null path throws, and the catch turns that into Unknown.
					DriveInfo driveInfo2 = new DriveInfo(Path.GetPathRoot(path));
					result = driveInfo2.DriveType;
				}
			}
			catch (Exception)
			{
				result = DriveType.Unknown;
			}
			return result;
		}
		public static string GetConnectionListWithCacheCheck()
		{
			// Prefers the user's own copy and seeds it from the cache copy when it is missing. The
			// cache path is returned only if that copy fails. When no cache copy exists, the user
			// path is returned even though the file is absent.
			string text = Settings.GetConnectionListXMLFile();
			Directories.CreateDirectory(Path.GetDirectoryName(text));
			if (File.Exists(text))
			{
				return text;
			}
			string text2 = Path.Combine(Directories.GetZenneliaCachePath(), "Connections.XML");
			if (File.Exists(text2))
			{
				try
				{
					File.Copy(text2, text, true);
				}
				catch (Exception)
				{
					return text2;
				}
			}
			return text;
		}
		public static string GetConnectionListXMLFile()
		{
			return Path.Combine(Settings.GetZenneliaUserPathCu(), "Connections.XML");
		}
		public static void Check()
		{
			// There is nothing to repair when no root is recorded or when the recorded root still
			// exists.
			string rootpathOld = Settings.GetZenneliaRootPathLm();
			if (string.IsNullOrEmpty(rootpathOld))
			{
				return;
			}
			if (Directory.Exists(rootpathOld))
			{
				return;
			}
			CheckRootFolder checkRootFolder = new CheckRootFolder(rootpathOld);
			// A Yes result ends the check with nothing changed.
			if (checkRootFolder.ShowDialog() == DialogResult.Yes)
			{
				return;
			}
			string text = checkRootFolder.NewRootPath;
			// The key joins registry path, value name and new value with '%', giving
			// "<key>%RootPath%D:\\Data".
			string key = "Software\\Valsatec + Beldevan GmbH\\Globals\\Directories" + '%' + "RootPath" + '%' + text;
			System.Collections.Generic.List<InstallAction> list = new System.Collections.Generic.List<InstallAction>();
			InstallAction ac = new InstallAction(key, ActionType.SetHklm, true, true, 0, false);
			list.Add(ac);
			// The machine-wide BasePath is moved only when it contained the old root. It becomes
			// <new root>\\Layouts.
			if (Functions.GetZenneliaLmDirectories("BasePath").Contains(rootpathOld))
			{
				ac = new InstallAction("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories" + '%' + "BasePath" + '%' + Path.Combine(text, "Layouts"), ActionType.SetHklm, true, true, 0, false);
				list.Add(ac);
			}
			// Writing to HKLM needs elevation. The actions are therefore saved to a file and
			// passed to the admin program with -actionlist.
			string path = Commands.SaveActionlistForAdmin(list);
			string arguments = "-actionlist \"" + path + "\"";
			Commands.StartAdminProgram(null, null, arguments, null, null);
			// The root is read back from HKLM rather than taken from the dialog. If it still
			// equals the old root, the rebasing below replaces the old root with itself and
			// changes nothing.
			text = Settings.GetZenneliaRootPathLm();
			Settings.SetPathDependingOnRoot(rootpathOld, text, Constants.RegItemUserPath);
			Settings.SetPathDependingOnRoot(rootpathOld, text, Constants.RegItemTempPath);
			Settings.SetPathDependingOnRoot(rootpathOld, text, Constants.RegItemLayoutPath);
			string path2 = Path.Combine(text, "FBData");
			if (!Directory.Exists(path2))
			{
				Directory.CreateDirectory(path2);
			}
			string connectionListWithCacheCheck = Settings.GetConnectionListWithCacheCheck();
			// The edited XML goes to a sibling file whose name ends in the current ticks. That
			// file then replaces the original.
			string text2 = connectionListWithCacheCheck + "." + DateTime.Now.Ticks.ToString();
			if (!File.Exists(connectionListWithCacheCheck))
			{
				MessageBox.Show(Resources.DatabaseNotUsableDefinitionsMissing);
				return;
			}
			bool flag = false;
			XmlDocument xmlDocument = new XmlDocument();
			try
			{
				// A file that fails to load leaves the document empty. SelectNodes then finds no
				// nodes, flag stays false, and nothing is written.
				xmlDocument.Load(connectionListWithCacheCheck);
			}
			catch
			{
			}
			string xpath = "//ConnectionsAndDatabases/connection/path2DB";
			XmlNodeList xmlNodeList = xmlDocument.SelectNodes(xpath);
			if (xmlNodeList == null)
			{
				return;
			}
			foreach (XmlNode xmlNode in xmlNodeList)
			{
				// Only paths that begin with the old root are rewritten, and Replace changes every
				// occurrence in them. With old root C:\\Old and new root D:\\New, C:\\Old\\FBData
				// becomes D:\\New\\FBData.
				if (xmlNode.InnerText.StartsWith(rootpathOld))
				{
					xmlNode.InnerText = xmlNode.InnerText.Replace(rootpathOld, text);
					flag = true;
				}
			}
			if (!flag)
			{
				return;
			}
			try
			{
				xmlDocument.Save(text2);
				File.Delete(connectionListWithCacheCheck);
				File.Move(text2, connectionListWithCacheCheck);
				string path3 = Path.Combine(Directories.GetZenneliaCachePath(), Path.GetFileName(connectionListWithCacheCheck));
				// The rewritten list also overwrites the cache copy, so the two stay in step.
				File.Copy(connectionListWithCacheCheck, path3, true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(Resources.ErrorsDuringUpdateOfServerConfiguration + Environment.NewLine + ex.Message);
			}
		}
		private static void SetPathDependingOnRoot(string rootpathOld, string rootpathNew, string regItem)
		{
			string zenneliaCuDirectories = Functions.GetZenneliaCuDirectories(regItem);
			// Only per-user paths under the old root are rebased. With old root C:\\Old and new
			// root D:\\New, C:\\Old\\User becomes D:\\New\\User; other paths stay as they are.
			if (!zenneliaCuDirectories.StartsWith(rootpathOld))
			{
				return;
			}
			zenneliaCuDirectories = zenneliaCuDirectories.Replace(rootpathOld, rootpathNew);
			Functions.SetZenneliaCuDirectories(regItem, zenneliaCuDirectories);
		}
		public static void CheckUserSettings()
		{
			if (!Functions.RegistryValueExist("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", Constants.RegItemInternetCheck, RegistryHive.CurrentUser))
			{
				// 2 is InternetCheckFull. It is written only when the value is absent, so a stored
				// 0 or 1 is kept.
				Functions.SetZenneliaCuSettings(Constants.RegItemInternetCheck, 2);
			}
			// The admin language takes precedence. The UI language is read only when the admin
			// value is empty.
			string regValueCU = Functions.GetRegValueCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", Constants.RegItemLanguageAdmin);
			if (string.IsNullOrEmpty(regValueCU))
			{
				regValueCU = Functions.GetRegValueCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", Constants.RegItemLanguageUI);
			}
			if (!string.IsNullOrEmpty(regValueCU))
			{
				int num = Convert.ToInt32(regValueCU);
				// Any value other than the five supported LCIDs resets both language values to
				// German. Non-numeric text makes Convert.ToInt32 throw, and nothing here catches
				// it.
				if (num != Constants.LcidGerman && num != Constants.LcidEnglish && num != Constants.LcidFrench && num != Constants.LcidItalian && num != Constants.LcidPolish)
				{
					Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", Constants.RegItemLanguageAdmin, RegistryHive.CurrentUser, Constants.LcidGerman, true);
					Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", Constants.RegItemLanguageUI, RegistryHive.CurrentUser, Constants.LcidGerman, true);
				}
			}
			// When a user path is already set, only the licence export runs. Directory defaults
			// are written only when no user path exists.
			if (!string.IsNullOrEmpty(Settings.GetZenneliaUserPathCu()))
			{
				LicenseFunctions.WriteZenneliaLicenseToAscii();
				return;
			}
			string text = Settings.GetZenneliaRootPathLm();
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			string text2 = Path.Combine(text, "Layouts");
			int currentCulture = Application.CurrentCulture.LCID;
			// Only German is kept; every other culture is stored as English (1033).
			if (currentCulture != 1031)
			{
				currentCulture = 1033;
			}
			Directories.SetUserDefaults(text, text2, currentCulture, "", "");
			LicenseFunctions.WriteZenneliaLicenseToAscii();
		}
	}
}
