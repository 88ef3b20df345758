using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JALDERO.DB.Base;
using JALDERO.DB.Interface;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Net;

namespace SelroVo.Database
{
	/// <summary>
	/// Works on the databases of Connections.XML through the database providers.
	/// </summary>
	public static class CommonFunctions
	{
		private const string WebFolderZenneliaData = "ZenneliaData";

		/// <summary>
		/// Creates the provider of a database on a connection and checks that it can be used (a
		/// missing database is created by the provider). A file database that is to come from the
		/// download and is not there yet needs the download first.
		/// </summary>
		public static Constants.EDatabaseCheck CheckUsabilityForOneDatabase(ConnectionInfo cn, DatabaseInfo db, ProgressChangedEventHandler p = null)
		{
			db.LastCheck = DateTime.Now;
			string file = GetDataBaseFileForDb(cn, db);
			if (!string.IsNullOrEmpty(file) && !File.Exists(file))
			{
				if (!Directory.Exists(cn.Path2Db))
				{
					Report(p, cn.Path2Db, null, db, cn);
					return Constants.EDatabaseCheck.FileNotFound;
				}
				if (db.DownloadAllowed && !db.ContainsUserData)
				{
					return Constants.EDatabaseCheck.DownloadRequired;
				}
			}

			IRalvizoProvider provider;
			try
			{
				provider = CreateProvider(cn, db);
			}
			catch (Exception e)
			{
				Report(p, e.Message, e.ToString(), db, cn);
				return Constants.EDatabaseCheck.ProviderCreateFailed;
			}
			if (provider == null)
			{
				return Constants.EDatabaseCheck.ProviderCreateFailed;
			}

			try
			{
				if (provider.CheckUsable())
				{
					return Constants.EDatabaseCheck.Ok;
				}
			}
			catch (Exception e)
			{
				Report(p, e.Message, e.ToString(), db, cn);
			}
			return Constants.EDatabaseCheck.CheckUsableFailed;
		}

		/// <summary>
		/// Makes sure the database has its Control table with the version index ("DB" row).
		/// </summary>
		public static void CreateIndexTables(ConnectionInfo cn, DatabaseInfo db)
		{
			try
			{
				new FlDatabase(CreateProvider(cn, db)).GiveControlRow("DB", db.PublicName, db.DatabaseIndex);
			}
			catch (Exception e)
			{
				SelroVo.Logging.Default.Error(e);
			}
		}

		/// <summary>
		/// Downloads a file of the ZenneliaData folder of the download server into the temp folder or
		/// to <paramref name="localPath"/>. With <paramref name="overwrite"/> a local copy is fetched
		/// again. Returns the local file, or null when it could not be had.
		/// </summary>
		public static string DownloadFromZenneliaData(string file, bool overwrite, string localPath = null)
		{
			string localFile = string.IsNullOrEmpty(localPath) ? Path.Combine(Settings.GetZenneliaTempPathCu(), file) : localPath;
			try
			{
				if (File.Exists(localFile))
				{
					if (!overwrite)
					{
						return localFile;
					}
					File.Delete(localFile);
				}
				DownloadFunctions.FileDownload(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), WebFolderZenneliaData, file), localFile);
			}
			catch (Exception e)
			{
				SelroVo.Logging.Default.Error(e);
			}
			return File.Exists(localFile) ? localFile : null;
		}

		/// <summary>
		/// The connection (or the alternate one) the database points at; null when it is not in the list.
		/// </summary>
		public static ConnectionInfo GetConnectionFromDatabase(DatabaseInfo db, List<ConnectionInfo> connections, bool alt = false)
		{
			string guid = alt ? db.AlternateConnectionGuid : db.ConnectionGuid;
			return connections.FirstOrDefault(cn => cn.Guid == guid);
		}

		/// <summary>
		/// Provider of the project database as the programs open it.
		/// </summary>
		public static IRalvizoProvider GetCurrentProvider()
		{
			return RalvizoProviderFactory.Create();
		}

		/// <summary>
		/// Full path of the database file; null when the database is reached by alias on a server.
		/// </summary>
		public static string GetDataBaseFileForDb(ConnectionInfo cn, DatabaseInfo db)
		{
			if (cn == null || cn.UseAlias || string.IsNullOrEmpty(cn.Path2Db))
			{
				return null;
			}
			return Path.Combine(cn.Path2Db, GetInstallNameForDb(cn, db));
		}

		/// <summary>
		/// Version index from the Control table of the database named in the connection list; -1
		/// when it has none or cannot be opened. A file database that is not there is not created.
		/// </summary>
		public static int GetDatabaseIndexFromControl(string dbName)
		{
			try
			{
				IRalvizoProvider provider = RalvizoProviderFactory.Create(RalvizoProviderFactory.DbType.ProjectDb, dbName);
				if (!provider.UseAlias && Path.IsPathRooted(provider.DbName) && !File.Exists(provider.DbName))
				{
					return -1;
				}
				return new FlDatabase(provider).Control.GetDBVersion();
			}
			catch (Exception e)
			{
				SelroVo.Logging.Default.Warning(dbName + ": " + e.Message);
				return -1;
			}
		}

		/// <summary>
		/// File name of the database for its connection's provider, e.g. FRILOCROSSSECTIONS.LITE.
		/// </summary>
		public static string GetInstallNameForDb(ConnectionInfo cn, DatabaseInfo db)
		{
			return db.DbName + cn?.DbFileExtension;
		}

		/// <summary>
		/// Downloads the database file from ZenneliaData and puts it into the database folder,
		/// replacing the old one.
		/// </summary>
		public static bool InstallDatabaseFile(string fileName, string path2Db, int index)
		{
			SelroVo.Logging.Default.Info("Install database " + fileName + " version " + index + " into " + path2Db);
			string downloaded = DownloadFromZenneliaData(fileName, true);
			if (downloaded == null)
			{
				return false;
			}
			try
			{
				File.Copy(downloaded, Path.Combine(path2Db, fileName), true);
				File.Delete(downloaded);
				return true;
			}
			catch (Exception e)
			{
				SelroVo.Logging.Default.Error(e);
				return false;
			}
		}

		/// <summary>
		/// The project database of the list; a new entry with the default names when there is none.
		/// </summary>
		public static DatabaseInfo GetZenneliaDb(IEnumerable<DatabaseInfo> databases)
		{
			return databases.FirstOrDefault(db => db.IsZenneliaProjectDb())
				?? new DatabaseInfo("ZenneliaDB", Constants.ZenneliaDefaultAliasName, Constants.ZenneliaDefaultAliasName);
		}

		/// <summary>
		/// The first database that is not the project database; null when there is none.
		/// </summary>
		public static DatabaseInfo GetOtherDb(IEnumerable<DatabaseInfo> databases)
		{
			return databases.FirstOrDefault(db => !db.IsZenneliaProjectDb());
		}

		/// <summary>
		/// Every database of the saved list uses the connection; a local file connection becomes
		/// their alternate connection too.
		/// </summary>
		public static void SetConnectionToAllDatabases(string guid)
		{
			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> data = XmlFunctions.ReadConnectionsAndDatabasesFromXml();
			ConnectionInfo cn = data.Item1.FirstOrDefault(c => c.Guid == guid);
			if (cn == null)
			{
				return;
			}
			foreach (DatabaseInfo db in data.Item2)
			{
				db.ConnectionGuid = guid;
				if (cn.DbIsLocal)
				{
					db.AlternateConnectionGuid = guid;
				}
			}
			XmlFunctions.SaveConnectionsAndDatabasesToXml(data.Item1, data.Item2);
		}

		/// <summary>
		/// Upgrades the SQL CE 3.5 database files of the list to the current format.
		/// </summary>
		public static void UpgradeCE()
		{
			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> data = XmlFunctions.ReadConnectionsAndDatabasesFromXml();
			foreach (DatabaseInfo db in data.Item2)
			{
				ConnectionInfo cn = GetConnectionFromDatabase(db, data.Item1);
				if (cn?.Provider != Constants.SqlceProvider || !File.Exists(GetDataBaseFileForDb(cn, db)))
				{
					continue;
				}
				try
				{
					CreateProvider(cn, db).Upgrade();
				}
				catch (Exception e)
				{
					SelroVo.Logging.Default.Error(e);
				}
			}
		}

		/// <summary>
		/// The provider as the factory makes it from the connection list: the alias on a server,
		/// otherwise the database file.
		/// </summary>
		private static IRalvizoProvider CreateProvider(ConnectionInfo cn, DatabaseInfo db)
		{
			string name = cn.UseAlias ? db.AliasName : Path.Combine(cn.Path2Db ?? "", GetInstallNameForDb(cn, db));
			IRalvizoProvider provider = RalvizoProviderFactory.Create(name, cn.ServerName, cn.Provider, cn.User, cn.Password, cn.UseAlias, cn.Port);
			if (provider != null)
			{
				provider.ServerPublicName = cn.PublicName;
				provider.ServiceName = cn.ServiceName;
				provider.IntegratedSecurity = cn.IntegratedSecurity;
			}
			return provider;
		}

		private static void Report(ProgressChangedEventHandler p, string message, string details, DatabaseInfo db, ConnectionInfo cn)
		{
			p?.Invoke(null, new ProgressChangedEventArgs(0, new TestResults(message, details, db, cn)));
		}
	}
}
