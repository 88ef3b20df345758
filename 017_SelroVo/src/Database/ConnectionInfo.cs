using System;
using System.IO;
using SelroVo.Properties;

namespace SelroVo.Database
{
	/// <summary>
	/// One connection entry of Connections.XML as the service tool edits it; the password is kept
	/// in plain text here and encrypted only when saved.
	/// </summary>
	public class ConnectionInfo
	{
		public ConnectionInfo(bool isLocal) : this(isLocal, null)
		{
		}

		/// <summary>
		/// A local connection is the file database on this computer (SQLite where supported,
		/// otherwise SQL CE 4) in <paramref name="path"/>, or in &lt;root&gt;\FBData when none is given.
		/// </summary>
		public ConnectionInfo(bool isLocal, string path)
		{
			Guid = System.Guid.NewGuid().ToString();
			if (!isLocal)
			{
				return;
			}

			bool sqlite = ISSQLiteSupported();
			Provider = sqlite ? Constants.SQLiteProvider : Constants.Sqlce4Provider;
			PublicName = sqlite ? Resources.SqlLocal : Resources.frmDialogServer_NewServer_DefaultServer_4;
			ServerName = Constants.LocalMachine;
			Port = sqlite ? 0 : Constants.Sqlce4DefaultPort;
			DbFileExtension = sqlite ? Constants.SqliteFileExtension : Constants.Sqlce4DbFileExtension;
			Path2Db = string.IsNullOrEmpty(path) ? Path.Combine(Settings.GetZenneliaRootPathLm(), Constants.ZenneliaDefaultPathDb) : path;
		}

		public ConnectionInfo(string provider, string publicName, string server, int port)
		{
			Guid = System.Guid.NewGuid().ToString();
			Provider = provider;
			PublicName = publicName;
			ServerName = server;
			Port = port;
		}

		public string Guid { get; set; }
		public string ServerName { get; set; }
		public string PublicName { get; set; }
		public int Port { get; set; }
		public string ServiceName { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
		public string PasswordCoded { get; set; }
		public string Path2Db { get; set; }
		public string DbFileExtension { get; set; }
		public string Provider { get; set; }
		public int SyncServerPort { get; set; }
		public int ProjectFolderStorage { get; set; }
		public int CheckFoldersToServer { get; set; }
		public bool IntegratedSecurity { get; set; }
		public bool UseAlias { get; set; }

		/// <summary>
		/// True when at least one database of the list uses this connection.
		/// </summary>
		public bool IsUsed { get; set; }

		/// <summary>
		/// The server is this computer, named by its loopback address or the keyword.
		/// </summary>
		public bool IsLocalComputer
		{
			get
			{
				return ServerName == Constants.LocalMachine || string.Equals(ServerName, Constants.LocalComputer, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// The databases are files on this computer (no alias on a server).
		/// </summary>
		public bool DbIsLocal
		{
			get { return IsLocalComputer && !UseAlias; }
		}

		/// <summary>
		/// SQLite can be used when its database provider is installed with the programs.
		/// </summary>
		public static bool ISSQLiteSupported()
		{
			return File.Exists(Path.Combine(Zennelia.Environment.ExePath, "FL.DB.IntfSqLite.dll"));
		}
	}
}
