/*
 * Reads the XML connection list and turns its entries into connection and database objects. Each
 * query reloads the whole file through LoadXmlDocument, so nothing is cached and later edits on
 * disk are seen on the next call. A database node names its primary and alternate connections by
 * GUID, and GetOneDatabase resolves both through GetConnection in the same document.
 * GetOneConnection maps each child element to an FLConnection field, and missing elements give
 * null or 0. Lookups by internal name ignore case for the letters A to Z.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace JALDERO.DB.Interface
{
	internal class FLConnectionList : IFlConnectionList
	{
		private const string FileName = "Connections.XML";
		/// <summary>
		/// The XPath translate lowercases dbInternalName, but only for A to Z. Callers lowercase
		/// the search name too, so "ProjDb" matches a node holding "PROJDB". The {0} slot is filled
		/// by string.Format.
		/// </summary>
		private const string DatabaseSelectionString = "/ConnectionsAndDatabases/database[translate(dbInternalName,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']";

		/// <summary>
		/// Admin lists live in a fixed subfolder of the machine-wide common application data
		/// folder; otherwise the path comes from the settings. The file is not opened here, so a
		/// missing file only shows up on a later call.
		/// </summary>
		public FLConnectionList(bool admin)
		{
			if (admin)
			{
				string commonAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				string zennelia2010Folder = Path.Combine(commonAppData, "Zennelia2010");
				FullListPath = Path.Combine(zennelia2010Folder, FileName);
			}
			else
			{
				FullListPath = FLSettings.ConnectionsPath();
			}
		}

		public string FullListPath { get; }

		public bool Exists()
		{
			return File.Exists(FullListPath);
		}

		/// <summary>
		/// Returns the inner text of the first child matching key, or null when there is none. An
		/// empty element gives an empty string, not null.
		/// </summary>
		private string GetString(XmlNode n, string key)
		{
			XmlNodeList list = n.SelectNodes(key);
			if (list != null && list.Count > 0)
				return list[0].InnerText;
			return null;
		}

		/// <summary>
		/// Missing or empty elements give 0. Non-numeric text makes Convert.ToInt32 throw a
		/// FormatException.
		/// </summary>
		private int GetInt(XmlNode n, string key)
		{
			XmlNodeList list = n.SelectNodes(key);
			if (list != null && list.Count > 0 && !string.IsNullOrEmpty(list[0].InnerText))
				return Convert.ToInt32(list[0].InnerText);
			return 0;
		}

		private FLConnection GetOneConnection(XmlNode nd)
		{
			string serverName = GetString(nd, "serverName");
			string publicName = GetString(nd, "publicName");
			string serviceName = GetString(nd, "serviceName");
			int serverPort = GetInt(nd, "serverPort");
			// Any positive integer counts as true, so 0, a negative value or a missing element
			// gives false.
			bool useAlias = GetInt(nd, "useAlias") > 0;
			bool integratedSecurity = GetInt(nd, "integratedSecurity") > 0;
			string user = GetString(nd, "user");
			string passwordCoded = GetString(nd, "passwordCoded");
			string path2Db = GetString(nd, "path2DB");
			string dbFileExtension = GetString(nd, "dbFileExtension");
			string provider = GetString(nd, "provider");
			int syncServerPort = GetInt(nd, "syncServerPort");
			string projectFolderPath = GetString(nd, "projectFolderPath");
			// The integer is cast without a range check, so a value outside the enum still yields
			// an RALVIZOMode.
			FLSettings.RALVIZOMode dbMode = (FLSettings.RALVIZOMode)(GetInt(nd, "DBMode"));

			return new FLConnection
			{
				ServerName = serverName,
				PublicName = publicName,
				ServiceName = serviceName,
				ServerPort = serverPort,
				User = user,
				PasswordCoded = passwordCoded,
				Path2Db = path2Db,
				DbFileExtension = dbFileExtension,
				Provider = provider,
				SyncServerPort = syncServerPort,
				UseAlias = useAlias,
				IntegratedSecurity = integratedSecurity,
				DBMode = dbMode,
				ProjectFolderPath = projectFolderPath
			};
		}

		private IFlConnection GetConnection(XmlDocument doc, string connId)
		{
			// Takes the first connection whose GUID child equals connId exactly. Returns null when
			// nothing matches or the document has no root element.
			XmlNodeList nl = doc.DocumentElement?.SelectNodes("/ConnectionsAndDatabases/connection" + "[GUID='" + connId + "']");
			if (nl is { Count: > 0 })
				return GetOneConnection(nl[0]);

			return null;
		}

		internal IEnumerable<IFlConnection> GetConnections()
		{
			List<IFlConnection> result = new List<IFlConnection>();

			XmlDocument doc = LoadXmlDocument();
			// A document without a root gives an empty list. A missing file is not checked here,
			// so the reader throws.
			if (doc.DocumentElement == null)
				return result;

			XmlNodeList nl = doc.DocumentElement.SelectNodes("/ConnectionsAndDatabases/connection");
			if (nl == null)
				return result;

			foreach (XmlNode nd in nl)
			{
				FLConnection conn = GetOneConnection(nd);
				result.Add(conn);
			}
			return result;
		}

		private FLDatabase GetOneDatabase(XmlDocument doc, XmlNode ndb, string internalName)
		{
			string dbConnId = GetString(ndb, "dbConnection");
			string dbAlternateConnId = GetString(ndb, "dbAlternateConnection");
			IFlConnection connection = null;
			IFlConnection alternateConnection = null;

			if (!string.IsNullOrEmpty(dbConnId))
			{
				connection = GetConnection(doc, dbConnId);
			}
			if (!string.IsNullOrEmpty(dbAlternateConnId))
			{
				alternateConnection = GetConnection(doc, dbAlternateConnId);
			}
			string name = GetString(ndb, "dbName");
			string aliasName = GetString(ndb, "dbAliasName");
			// Both connections must resolve. An entry with an empty or unknown alternate
			// connection therefore throws even when its primary connection is valid.
			if (connection == null || alternateConnection == null)
				throw new FLInterfaceException("Error reading server list. Invalid dbConnection / dbAlternateConnection for database '" + name + "'");

			return new FLDatabase
			{
				Connection = connection,
				AlternateConnection = alternateConnection,
				Name = name,
				AliasName = aliasName,
				InternalName = internalName
			};
		}

		public IEnumerable<IFlDatabase> GetDatabases(string internalName)
		{
			List<FLDatabase> result = new List<FLDatabase>();
			// Unlike GetDatabase, a missing file yields an empty sequence instead of an exception.
			if (!File.Exists(FullListPath))
				return result;

			XmlDocument doc;
			doc = LoadXmlDocument();

			string intName = internalName.ToLower(CultureInfo.InvariantCulture);

			XmlNodeList nl = doc.DocumentElement?.SelectNodes(string.Format(DatabaseSelectionString, intName));
			if (nl == null)
				return result;

			foreach (XmlNode ndb in nl)
			{
				// The caller's original spelling of internalName is stored, not the lowercased
				// form used for matching.
				FLDatabase dbInfo = GetOneDatabase(doc, ndb, internalName);
				if (dbInfo != null)
				{
					result.Add(dbInfo);
				}
			}

			return result;
		}

		public FLDatabase GetDatabase(string internalName)
		{
			if (!File.Exists(FullListPath))
				throw new FLInterfaceException("Error reading server list. File missing '" + FullListPath + "'");

			XmlDocument doc = LoadXmlDocument();
			string intName = internalName.ToLower(CultureInfo.InvariantCulture);

			// Only the first matching node is used; no match throws.
			XmlNode ndb = doc.DocumentElement?.SelectSingleNode(string.Format(DatabaseSelectionString, intName));
			if (ndb == null)
				throw new FLInterfaceException("Error reading server list. File missing '" + FullListPath + "'");

			FLDatabase dbInfo = GetOneDatabase(doc, ndb, internalName);

			return dbInfo;
		}

		private XmlDocument LoadXmlDocument()
		{
			using (StreamReader sr = new StreamReader(FullListPath))
			{
				// DTD processing is prohibited, so a file containing a DOCTYPE declaration fails
				// to load with an exception.
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
				using (XmlReader xmlReader = XmlReader.Create(sr, xmlReaderSettings))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(xmlReader);
					return doc;
				}
			}
		}
	}
}
