using System;

namespace SelroVo.Database
{
	/// <summary>
	/// One database entry of Connections.XML: its names, the connections it uses and its state.
	/// </summary>
	public class DatabaseInfo
	{
		public DatabaseInfo() : this(string.Empty, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// The internal name doubles as the alias on a database server.
		/// </summary>
		public DatabaseInfo(string dbName, string internalName, string publicName)
		{
			DbName = dbName;
			InternalName = internalName;
			AliasName = internalName;
			PublicName = publicName;
			ConnectionGuid = string.Empty;
			AlternateConnectionGuid = string.Empty;
		}

		public string DbName { get; set; }
		public string InternalName { get; set; }
		public string PublicName { get; set; }
		public string AliasName { get; set; }
		public string ConnectionGuid { get; set; }
		public string AlternateConnectionGuid { get; set; }
		public bool ContainsUserData { get; set; }
		public bool DownloadAllowed { get; set; }

		/// <summary>
		/// 5 marks a database waiting to be installed from the download; 0 is the normal state.
		/// </summary>
		public int Status { get; set; }
		public DateTime LastCheck { get; set; }

		/// <summary>
		/// Version index of the database (the "DB" row of its Control table).
		/// </summary>
		public int DatabaseIndex { get; set; }

		public bool IsZenneliaProjectDb()
		{
			return InternalName == Constants.ZenneliaDefaultAliasName;
		}
	}
}
