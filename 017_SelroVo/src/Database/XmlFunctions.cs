/*
 * Stores connection and database descriptions in an XML file and keeps them in step with database
 * definitions fetched from ZenneliaData. ReadConnectionsAndDatabasesFromXml parses the file into
 * two lists and marks which connections are referenced. SaveConnectionsAndDatabasesToXml writes
 * through a temp file, swaps it in and copies it to the cache folder. CheckDatabaseList,
 * CheckDatabaseVersionsWithDownload and DeleteConnection each read the file, change the lists and
 * then save, so the element names in the constants must match on both sides. The version check
 * compares downloaded version numbers with control indexes, installs outdated or absent database
 * files, and saves only when every install succeeded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.IO;
using System.Threading;
using System.Globalization;
using Zennelia.Security;
using SelroVo.IO;
using SelroVo.Properties;

namespace SelroVo.Database
{
	/// <summary>
	/// Holds no fields, so every call reads the file again and nothing is cached between calls.
	/// </summary>
	public static class XmlFunctions
	{
		#region LOAD / SAVE CONNECTIONS & DATABASES

		/// <summary>
		/// Element names of the connection list file, written by SaveConnectionsAndDatabasesToXml
		/// and matched by name in ReadConnectionsAndDatabasesFromXml; renaming one makes existing
		/// files lose that value on the next read.
		/// </summary>
		private const string XmlKeywordConnection = "connection";
		private const string XmlKeywordDatabase = "database";
		private const string XmlKeywordServerName = "serverName";
		private const string XmlKeywordPublicName = "publicName";
		private const string XmlKeywordServerport = "serverPort";
		private const string XmlKeywordUseAlias = "useAlias";
		private const string XmlKeywordPath2Db = "path2DB";
		private const string XmlKeywordDbFileExtension = "dbFileExtension";

		private const string XmlKeywordServiceName = "serviceName";
		private const string XmlKeywordIntegratedSecurity = "integratedSecurity";
		private const string XmlKeywordUser = "user";
		private const string XmlKeywordPasswordCoded = "passwordCoded";
		private const string XmlKeywordProvider = "provider";
		private const string XmlKeywordGuid = "GUID";
		private const string XmlKeywordSyncServerPort = "syncServerPort";
		private const string XmlKeywordProjectFolderPath = "projectFolderPath";
		private const string XmlKeywordCheckFoldersToServer = "checkFoldersToServer";
		private const string XmlKeywordLocalcomputer = "localcomputer";

		private const string XmlKeywordDbName = "dbName";
		private const string XmlKeywordAliasName = "dbAliasName";
		private const string XmlKeywordDbPublicName = "dbPublicName";
		private const string XmlKeywordDbConnection = "dbConnection";
		private const string XmlKeywordAlternateDbConnection = "dbAlternateConnection";
		private const string XmlKeywordDbStatus = "dbStatus";
		private const string XmlKeywordDbLastCheck = "dbLastCheck";
		private const string XmlKeywordDbInternalName = "dbInternalName";
		private const string XmlKeywordDbDownloadAvailable = "dbDownloadAvailable";
		private const string XmlKeywordDbContainsUserData = "dbWithUserdata";
		/// <summary>
		/// The stored element is named DBMode although it fills ProjectFolderStorage; the file
		/// format depends on the string, not on the constant's name.
		/// </summary>
		private const string XmlKeywordProjectFolderStorage = "DBMode";
		private const string XmlKeywordDbVersionIndex = "DBVersionIndex";
		private const string XmlKeywordMinRelease = "minRelease";

		/// <summary>
		/// Definitions file that ReadDatabaseDefinitionsFromXml fetches from ZenneliaData into the
		/// user's working directory.
		/// </summary>
		private const string FilenameDatabaseDefinitions = "_databases.xml";

		/// <summary>
		/// Element names of the definitions file; database, dbName and dbWithUserdata use the same
		/// strings as in the connection list.
		/// </summary>
		private const string XmlKeywordDefinitionsDb = "database";
		private const string XmlKeywordDefinitionsDbName = "dbName";
		private const string XmlKeywordDefinitionsDbAlias = "dbAlias";

		/// <summary>
		/// Two public-name variants keyed by LCID: 1031 (German, Germany) is read for that culture,
		/// and 1033 (English, United States) for every other culture.
		/// </summary>
		private const string XmlKeywordDefinitionsDbPublic1031 = "dbPublicName1031";
		private const string XmlKeywordDefinitionsDbPublic1033 = "dbPublicName1033";
		private const string XmlKeywordDefinitionsDbContainsUserData = "dbWithUserdata";
		private const string XmlKeywordDefinitionsDbDownloadAvailable = "dbDownloadAvailable";
		private const string XmlKeywordDefinitionsDbInternalName = "dbInternalName";

		/// <summary>
		/// Reads the connections and databases from the XML file
		/// </summary>
		/// <returns>Tuple of connections and databases</returns>
		/// <param name="pathToFile">Path to xml file</param>
		public static Tuple<List<ConnectionInfo>, List<DatabaseInfo>> ReadConnectionsAndDatabasesFromXml(string pathToFile = null)
		{
			List<ConnectionInfo> newConnections = new List<ConnectionInfo>();
			List<DatabaseInfo> newDatabases = new List<DatabaseInfo>();

			// When no path is given, the user path from settings is used. The path only decides
			// whether reading continues; the file actually read is the one returned by
			// GetConnectionListWithCacheCheck.
			if (string.IsNullOrEmpty(pathToFile))
			{
				pathToFile = Settings.GetZenneliaUserPathCu();
			}

			if (string.IsNullOrEmpty(pathToFile))
			{
				return new Tuple<List<ConnectionInfo>, List<DatabaseInfo>>(new List<ConnectionInfo>(), new List<DatabaseInfo>());
			}

			// A list file that does not exist gives two empty lists, and CheckDatabaseList takes
			// that as the signal to create a default connection.
			string connectionListFile = Settings.GetConnectionListWithCacheCheck();
			if (!File.Exists(connectionListFile))
			{
				return new Tuple<List<ConnectionInfo>, List<DatabaseInfo>>(new List<ConnectionInfo>(), new List<DatabaseInfo>());
			}

			XmlReader reader = XmlReader.Create(connectionListFile);
			// Encrypter reverses the encryption applied on save.
			Encrypter en = new Encrypter();

			// Streaming parse: the last opened connection or database element receives every
			// following field element until its end tag. A field element before any such element
			// dereferences null and ends in the catch below.
			ConnectionInfo myCurrentConnection = null;
			DatabaseInfo myCurrentDatabase = null;

			bool found = false;

			try
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						// Only element boundaries drive the state; each field's text is consumed
						// by ReadString.
						case XmlNodeType.Element:
							
							switch (reader.Name)
							{
								case XmlKeywordConnection:
									myCurrentConnection = new ConnectionInfo(false, null);
									break;
								case XmlKeywordServerName:
									myCurrentConnection.ServerName = reader.ReadString();
									break;
								case XmlKeywordPublicName:
									myCurrentConnection.PublicName = reader.ReadString();
									break;
								case XmlKeywordServerport:
									// Numeric fields go through Convert.ToInt32; a non-numeric
									// value throws and is handled below as a corrupt file.
									myCurrentConnection.Port = Convert.ToInt32(reader.ReadString());
									break;
								case XmlKeywordServiceName:
									myCurrentConnection.ServiceName = reader.ReadString();
									break;
								case XmlKeywordIntegratedSecurity:
									// Flags are stored as 0/1; Convert.ToBoolean maps any nonzero
									// value to true, so "2" reads as true.
									int isIntegratedInt = Convert.ToInt32(reader.ReadString());
									myCurrentConnection.IntegratedSecurity = Convert.ToBoolean(isIntegratedInt);
									break;
								case XmlKeywordUser:
									myCurrentConnection.User = reader.ReadString();
									break;
								// PasswordCoded keeps the text as stored, and Password receives
								// its decrypted form.
								case XmlKeywordPasswordCoded:
									myCurrentConnection.PasswordCoded = reader.ReadString();
									myCurrentConnection.Password = en.Decrypt(myCurrentConnection.PasswordCoded);
									break;
								case XmlKeywordUseAlias:
									int useAliasInt = Convert.ToInt32(reader.ReadString());
									myCurrentConnection.UseAlias = Convert.ToBoolean(useAliasInt);
									break;
								case XmlKeywordPath2Db:
									myCurrentConnection.Path2Db = reader.ReadString();
									break;
								case XmlKeywordDbFileExtension:
									myCurrentConnection.DbFileExtension = reader.ReadString();
									break;
								case XmlKeywordProvider:
									myCurrentConnection.Provider = reader.ReadString();
									break;
								case XmlKeywordSyncServerPort:
									myCurrentConnection.SyncServerPort = Convert.ToInt32(reader.ReadString());
									break;
								case XmlKeywordGuid:
									myCurrentConnection.Guid = reader.ReadString();
									break;
								case XmlKeywordProjectFolderStorage:
									myCurrentConnection.ProjectFolderStorage = Convert.ToInt32(reader.ReadString());
									break;
								case XmlKeywordCheckFoldersToServer:
									myCurrentConnection.CheckFoldersToServer = Convert.ToInt32(reader.ReadString());
									break;

								case XmlKeywordDatabase:
									myCurrentDatabase = new DatabaseInfo(string.Empty, string.Empty, string.Empty);
									break;
								case XmlKeywordDbName:
									myCurrentDatabase.DbName = reader.ReadString();
									break;
								case XmlKeywordAliasName:
									myCurrentDatabase.AliasName = reader.ReadString();
									break;
								case XmlKeywordDbPublicName:
									myCurrentDatabase.PublicName = reader.ReadString();
									break;
								case XmlKeywordDbInternalName:
									myCurrentDatabase.InternalName = reader.ReadString();
									break;
								case XmlKeywordDbConnection:
									myCurrentDatabase.ConnectionGuid = reader.ReadString();
									break;
								case XmlKeywordAlternateDbConnection:
									myCurrentDatabase.AlternateConnectionGuid = reader.ReadString();
									break;
								case XmlKeywordDbStatus:
									myCurrentDatabase.Status = Convert.ToInt32(reader.ReadString());
									break;
								case XmlKeywordDbContainsUserData:
									int withUserDataInt = Convert.ToInt32(reader.ReadString());
									myCurrentDatabase.ContainsUserData = Convert.ToBoolean(withUserDataInt);
									break;
								case XmlKeywordDbDownloadAvailable:
									int downloadAllowedInt = Convert.ToInt32(reader.ReadString());
									myCurrentDatabase.DownloadAllowed = Convert.ToBoolean(downloadAllowedInt);
									break;
								case XmlKeywordDbLastCheck:
									// LastCheck is stored as the 64-bit value from
									// DateTime.ToBinary, which FromBinary restores including the
									// DateTimeKind.
									myCurrentDatabase.LastCheck = DateTime.FromBinary(Convert.ToInt64(reader.ReadString()));
									break;
								case XmlKeywordDbVersionIndex:
									myCurrentDatabase.DatabaseIndex = Convert.ToInt32(reader.ReadString());
									break;

								default:
									break;
							}
							break;
							
						case XmlNodeType.EndElement:

							switch (reader.Name)
							{
								case XmlKeywordConnection:
									if (myCurrentConnection != null && !(string.IsNullOrEmpty(myCurrentConnection.ServerName)))
									{
										if (!found)
										{
											if (!myCurrentConnection.UseAlias)
											{
												myCurrentConnection.ServerName = "127.0.0.1";
											}
										}
										newConnections.Add(myCurrentConnection);
									}
									break;
								// Database entries are added without the server-name style check
								// applied to connections.
								case XmlKeywordDatabase:
									if (myCurrentDatabase != null)
									{
										newDatabases.Add(myCurrentDatabase);
									}
									break;
								default:
									break;
							}
							break;

						default:
							break;
					}
				}
			}
			catch (Exception)
			{
				SelroVo.Logging.Default.Error(Resources.ConnectionsXMLCorrupt);
				MessageBox.Show(Resources.ConnectionsXMLCorrupt);
				reader.Close();

				DeleteConnectionXmls();
				
				Environment.Exit(1);
			}

			reader.Close();

			// IsUsed is derived, not stored: a connection counts as used when any database names
			// its Guid as primary or alternate. Example: connections A and B, plus one database
			// pointing at A/A, gives A used and B unused.
			foreach (ConnectionInfo cn in newConnections)
			{
				cn.IsUsed = false;

				foreach (DatabaseInfo db in newDatabases)
				{
					if (cn.Guid == db.ConnectionGuid || cn.Guid == db.AlternateConnectionGuid)
					{
						cn.IsUsed = true;
						break;
					}
				}
			}

			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> ret = new Tuple<List<ConnectionInfo>, List<DatabaseInfo>>(newConnections, newDatabases);

			return ret;		
		}


		/// <summary>
		/// Deletes the connection xmls to force recreation asap 
		/// </summary>
		public static void DeleteConnectionXmls()
		{
			// Removes the configured list file and the Connections.XML copy in the cache folder.
			// All exceptions are swallowed, and a failure on the first delete skips the second.
			try
			{
				string xmlFile = Settings.GetConnectionListXMLFile();
				if (File.Exists(xmlFile))
				{
					File.Delete(xmlFile);
				}
				
				xmlFile = Path.Combine(Directories.GetZenneliaCachePath(), "Connections.XML");
				if (File.Exists(xmlFile))
				{
					File.Delete(xmlFile);
				}	
			}
			catch (Exception) {}
		}


		/// <summary>
		/// Writes the connection and database information with targeted filename
		/// </summary>
		/// <param name="connections">Connections.</param>
		/// <param name="databases">Databases.</param>
		/// <param name="filename">Filename.</param>
		public static void SaveConnectionsAndDatabasesToXml(List<ConnectionInfo> connections, List<DatabaseInfo> databases, string filename = null)
		{
			// The target defaults to the configured list file, and a non-empty filename overrides
			// it; the cache copy at the end uses the same file name.
			string connectionFile = Settings.GetConnectionListXMLFile();

			if (!string.IsNullOrEmpty(filename))
			{
				connectionFile = filename;
			}

			// The document goes to a .temp sibling first, so the existing file is replaced only
			// after the whole document is written.
			string tempFile = connectionFile + ".temp";

			XmlWriter writer;

			try
			{
				// If the temp file cannot be created, the error is shown and nothing is saved;
				// later write errors are not caught here and reach the caller.
				writer = XmlWriter.Create(tempFile);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				return;
			}

			writer.WriteStartDocument();
			writer.WriteStartElement("ConnectionsAndDatabases");

			Encrypter en = new Encrypter();

			foreach (ConnectionInfo cn in connections)
			{
				// For file-based providers the password is cleared on the caller's own object, so
				// the in-memory connection loses it as well as the file.
				if (cn.Provider == "SQLCE" || cn.Provider == "SQLCE4" || cn.Provider == "sqlite")
				{
					cn.Password = string.Empty;
				}

				writer.WriteStartElement(XmlKeywordConnection);

				writer.WriteElementString(XmlKeywordServerName, cn.ServerName);
				writer.WriteElementString(XmlKeywordPublicName, cn.PublicName);
				writer.WriteElementString(XmlKeywordServiceName, cn.ServiceName);
				writer.WriteElementString(XmlKeywordIntegratedSecurity, BoolToInt(cn.IntegratedSecurity).ToString());
				writer.WriteElementString(XmlKeywordServerport, cn.Port.ToString());
				writer.WriteElementString(XmlKeywordUser, cn.User);

				// A passwordCoded element is written for every connection; an empty password is
				// encrypted as the empty string, so the reader always finds the element.
				if (!string.IsNullOrEmpty(cn.Password))
				{
					string pwEncrypted = en.Encrypt(cn.Password);

					writer.WriteElementString(XmlKeywordPasswordCoded, pwEncrypted);
				}
				else
				{
					string pwEncrypted = en.Encrypt(string.Empty);

					writer.WriteElementString(XmlKeywordPasswordCoded, pwEncrypted);
				}

				writer.WriteElementString(XmlKeywordPath2Db, cn.Path2Db);
				writer.WriteElementString(XmlKeywordDbFileExtension, cn.DbFileExtension);
				writer.WriteElementString(XmlKeywordUseAlias, BoolToInt(cn.UseAlias).ToString());

				writer.WriteElementString(XmlKeywordProvider, cn.Provider);

				writer.WriteElementString(XmlKeywordSyncServerPort, cn.SyncServerPort.ToString());
				writer.WriteElementString(XmlKeywordProjectFolderStorage, cn.ProjectFolderStorage.ToString());

				writer.WriteElementString(XmlKeywordGuid, cn.Guid);

				// The project folder path comes from settings, not from the connection, so every
				// connection gets the same value.
				writer.WriteElementString(XmlKeywordProjectFolderPath, Path.Combine(Settings.GetZenneliaRootPathLm(), 
					Settings.GetZenneliaProjectsDefault()));

				writer.WriteElementString(XmlKeywordCheckFoldersToServer, cn.CheckFoldersToServer.ToString());

				writer.WriteElementString(XmlKeywordLocalcomputer, BoolToInt(cn.IsLocalComputer).ToString());

				writer.WriteEndElement();
			}

			foreach (DatabaseInfo db in databases)
			{
				writer.WriteStartElement(XmlKeywordDatabase);

				writer.WriteElementString(XmlKeywordDbName, db.DbName);
				writer.WriteElementString(XmlKeywordAliasName, db.AliasName);
				writer.WriteElementString(XmlKeywordDbPublicName, db.PublicName);
				writer.WriteElementString(XmlKeywordDbInternalName, db.InternalName);
				writer.WriteElementString(XmlKeywordDbConnection, db.ConnectionGuid);

				// The alternate connection is written only when set. On reading, such an entry
				// gets no alternate value from the file, and CheckDatabaseList fills empty ones.
				if (!(string.IsNullOrEmpty(db.AlternateConnectionGuid)))
				{
					writer.WriteElementString(XmlKeywordAlternateDbConnection, db.AlternateConnectionGuid);
				}

				writer.WriteElementString(XmlKeywordDbStatus, db.Status.ToString());
				writer.WriteElementString(XmlKeywordDbLastCheck, db.LastCheck.ToBinary().ToString());
				writer.WriteElementString(XmlKeywordDbDownloadAvailable, BoolToInt(db.DownloadAllowed).ToString());
				writer.WriteElementString(XmlKeywordDbContainsUserData, BoolToInt(db.ContainsUserData).ToString());
				writer.WriteElementString(XmlKeywordDbVersionIndex, db.DatabaseIndex.ToString());

				writer.WriteEndElement();
			}

			writer.WriteEndDocument();

			writer.Flush(); // write the XML to file.
			writer.Close();

			// Swap the temp file in by deleting the target and then moving. Each failure waits 100
			// ms and retries; after the 51st failure the loop gives up (about 5 seconds) and
			// leaves the temp file in place.
			int tries = 0;

			while (true)
			{
				try
				{
					File.Delete(connectionFile);
		
					File.Move(tempFile, connectionFile);
				}
				catch (Exception)
				{
					tries++;

					if (tries > 50)
					{
						break;
					}
				
					Thread.Sleep(100);

					continue;
				}

				break;
			}

			// The saved file is copied into the cache folder under the same name; this runs even
			// when the swap gave up.
			string filenameWithoutPath = Path.GetFileName(connectionFile);

			if (string.IsNullOrEmpty(filenameWithoutPath))
			{
				return;
			}

			string targetFile = Path.Combine(Directories.GetZenneliaCachePath(), filenameWithoutPath);

			Files.CopyFile(connectionFile, targetFile);
		}
		#endregion

		#region CHECK DB LIST

		/// <summary>
		/// Gets all databases from external database definition xml file
		/// </summary>
		/// <returns>The database definitions from xml.</returns>
		/// <param name="workingDirectory">Working directory.</param>
		/// <param name="currentCultureLcid">Current culture lcid.</param>
		private static List<DatabaseInfo> ReadDatabaseDefinitionsFromXml(string workingDirectory, int currentCultureLcid)
		{
			List<DatabaseInfo> databases = new List<DatabaseInfo>();

			string localFilePath = Path.Combine(workingDirectory, FilenameDatabaseDefinitions);

			// DownloadFromZenneliaData returns the path to use. The existence check covers a
			// download that produced no file, which gives an empty list.
			string definitionsFile = CommonFunctions.DownloadFromZenneliaData(FilenameDatabaseDefinitions, true, localFilePath);

			if (!File.Exists(definitionsFile))
			{
				return databases;
			}

			XmlReader reader = XmlReader.Create(definitionsFile);

			DatabaseInfo currentDb = null;

			try
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:

							switch (reader.Name)
							{
								// Each database element starts a new object; the null checks
								// ignore field elements that appear before any database element.
								case XmlKeywordDefinitionsDb:
									currentDb = new DatabaseInfo();
									break;
								case XmlKeywordDefinitionsDbName:
									if (currentDb != null)
									{
										currentDb.DbName = reader.ReadString();
									}
									break;
								case XmlKeywordDefinitionsDbAlias:
									if (currentDb != null)
									{
										currentDb.AliasName = reader.ReadString();
									}
									break;
								case XmlKeywordDefinitionsDbInternalName:
									if (currentDb != null)
									{
										currentDb.InternalName = reader.ReadString();
									}
									break;
								// Only the name variant for the current culture is read with
								// ReadString. The other variant's text reaches the outer default
								// branch as a text node and is skipped.
								case XmlKeywordDefinitionsDbPublic1031:
									if (currentCultureLcid == 1031)
									{
										if (currentDb != null)
										{
											currentDb.PublicName = reader.ReadString();
										}
									}
									break;
								case XmlKeywordDefinitionsDbPublic1033:
									if (currentCultureLcid != 1031)
									{
										if (currentDb != null)
										{
											currentDb.PublicName = reader.ReadString();
										}
									}
									break;
								case XmlKeywordDefinitionsDbContainsUserData:
									if (currentDb != null)
									{
										currentDb.ContainsUserData = IntToBool(Convert.ToInt32(reader.ReadString()));
									}
									break;
								case XmlKeywordDefinitionsDbDownloadAvailable:
									if (currentDb != null)
									{
										currentDb.DownloadAllowed = IntToBool(Convert.ToInt32(reader.ReadString()));
									}
									break;
								// minRelease is recognised, but its value is not read.
								case XmlKeywordMinRelease:

									break;
								default:
									break;
							}

							break;
						case XmlNodeType.EndElement:

							switch (reader.Name)
							{
								case XmlKeywordDefinitionsDb:
									if (currentDb != null)
									{
										databases.Add(currentDb);
									}
									break;

								default:
									break;
							}

							break;

						default:
							break;
					}
				}
			}
			catch
			{
				return new List<DatabaseInfo>();
			}
			finally
			{
				reader.Close();
			}

			return databases;
		}

		/// <summary>
		/// Checks the database list + user connections and writes corrected data back to xml
		/// </summary>
		/// <param name="customDefaultDBPath">if a default database path is defined by client, set it here (normal settings are used if empty)</param>
		public static void CheckDatabaseList(string customDefaultDBPath = null)
		{
			
			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> data = ReadConnectionsAndDatabasesFromXml();
			List<ConnectionInfo> connectionList = data.Item1;
			List<DatabaseInfo> databaseList = data.Item2;

			// Guarantees at least one connection, which the later uses of connectionList[0] rely
			// on.
			if (connectionList.Count == 0)
			{
				ConnectionInfo newConnection = new ConnectionInfo(true, customDefaultDBPath);
				connectionList.Add(newConnection);
			}

			List<DatabaseInfo> dbDefinitionsFromInternet = ReadDatabaseDefinitionsFromXml(Settings.GetZenneliaUserPathCu(), CultureInfo.CurrentCulture.LCID);

			// A definitions file that cannot be read yields an empty list, so the built-in list
			// from InitDatabaseList is used instead.
			if (dbDefinitionsFromInternet.Count == 0)
			{
				dbDefinitionsFromInternet = InitDatabaseList();
			}

			//check for new databases (downloaded from ZenneliaData
			List<DatabaseInfo> newDatabasesToAdd = new List<DatabaseInfo>();
			// Merge by InternalName. A known database keeps its connection Guids and index but
			// takes its public name and both flags from the definition. An unknown definition is
			// appended unchanged after the loop.
			foreach (DatabaseInfo newDb in dbDefinitionsFromInternet)
			{
				bool isNew = true;
				DatabaseInfo newDbTmp = newDb;
				foreach (DatabaseInfo oldDb in databaseList)
				{
					if (newDb.InternalName == oldDb.InternalName)
					{
						oldDb.PublicName = newDb.PublicName;
						oldDb.DownloadAllowed = newDb.DownloadAllowed;
						oldDb.ContainsUserData = newDb.ContainsUserData;
						oldDb.InternalName = newDb.InternalName;
			
						isNew = false;
						break;
					}
				}

				if (isNew)
				{
					newDatabasesToAdd.Add(newDbTmp);
				}
			}
			databaseList.AddRange(newDatabasesToAdd);

			// When no database exists at all, the user is told and nothing is saved.
			if (databaseList.Count == 0)
			{
				MessageBox.Show(Resources.InitDbFailed + Environment.NewLine + Resources.DefFileMissing);
				return;
			}

			// alle Datenbanken und Verbindungen müssen konsistent gehalten werden.
			// Datenbanken, die auf zwei nicht vorhandene Verbindungen zeigen, müssen einer der aktuellen Verbindungen zugewiesen werden

			string guidZenneliaDB = null;
			string guidZenneliaDBAlt = null;

			// Default connection for unassigned databases: start with the FRILODATABASE entry's
			// connections, override both with the first connection whose DbIsLocal is true, and
			// otherwise fall back to the first connection. Example: FRILODATABASE on A/B and a
			// local connection L gives L for both; with no local connection, A and B are kept.
			DatabaseInfo frilodb = GetZenneliaDb(databaseList);

			if (frilodb != null)
			{
				guidZenneliaDB = frilodb.ConnectionGuid;
				guidZenneliaDBAlt = frilodb.AlternateConnectionGuid;
			}

			ConnectionInfo firstLocalComputerConnection = connectionList.FirstOrDefault(cn => cn.DbIsLocal);
			if (firstLocalComputerConnection != null)
			{
				guidZenneliaDB = firstLocalComputerConnection.Guid;
				guidZenneliaDBAlt = firstLocalComputerConnection.Guid;
			}

			if (string.IsNullOrEmpty(guidZenneliaDB))
			{
				guidZenneliaDB = connectionList[0].Guid;
				guidZenneliaDBAlt = guidZenneliaDB;
			}

			// Only empty assignments are filled here; non-empty Guids are checked against the
			// connection list below.
			foreach (DatabaseInfo db in databaseList)
			{
				if (string.IsNullOrEmpty(db.ConnectionGuid))
				{
					db.ConnectionGuid = guidZenneliaDB;
				}

				if (string.IsNullOrEmpty(db.AlternateConnectionGuid))
				{
					db.AlternateConnectionGuid = guidZenneliaDBAlt;
				}
			}

			// The file extension follows the provider and overwrites any stored value; other
			// providers keep theirs.
			foreach (ConnectionInfo cn in connectionList)
			{
				switch (cn.Provider)
				{
					case "SQLCE":
						cn.DbFileExtension = ".CE";
						break;
					case "SQLCE4":
						cn.DbFileExtension = ".4.CE";
						break;
					case "Firebird":
						cn.DbFileExtension = ".FFD";
						break;
					case "Firebird4":
						cn.DbFileExtension = ".4.FFD";
						break;
				}
			}

			// check connections and assigned databases for consistency
			foreach (DatabaseInfo d in databaseList)
			{
				ConnectionInfo connectionForDb = CommonFunctions.GetConnectionFromDatabase(d, connectionList);
				if (connectionForDb == null)
				{
					d.ConnectionGuid = connectionList[0].Guid;
				}

				ConnectionInfo connectionForDbAlt = CommonFunctions.GetConnectionFromDatabase(d, connectionList, true);
				if (connectionForDbAlt == null)
				{
					d.AlternateConnectionGuid = d.ConnectionGuid;
				}
			}

			SaveConnectionsAndDatabasesToXml(connectionList, databaseList);
		}

		/// <summary>
		/// Returns the first database in the list which has the internal name "FRILODATABASE"
		/// </summary>
		/// <param name="databases"></param>
		/// <returns></returns>
		private static DatabaseInfo GetZenneliaDb(IEnumerable<DatabaseInfo> databases)
		{
			// Matching is exact and case-sensitive; null comes back when no entry matches, and
			// CheckDatabaseList then uses its other fallbacks.
			return databases.FirstOrDefault(db => db.InternalName == "FRILODATABASE");
		}

		/// <summary>
		/// Create a new list of all databases FL Program uses
		/// </summary>
		/// <returns></returns>
		private static List<DatabaseInfo> InitDatabaseList()
		{
			// Each entry is semicolon separated: database name, second constructor argument,
			// English public name, German public name, download flag and user-data flag as 0/1.
			List<string> dbDefs = new List<string>();

			dbDefs.Add("ZenneliaDB;FRILODATABASE;ZenneliaProjects;Zennelia Projekte;0;1");
			dbDefs.Add("FRILOCROSSSECTIONS;FRILOCROSSSECTIONS;CrossSections;Querschnitte;1;0");
			dbDefs.Add("USERCROSSSECTIONS;USERCROSSSECTIONS;UserCrossSections;Querschnitte User;1;1");

			dbDefs.Add("FLLOADLIBDIN;FLLOADLIBDIN;Loads DIN-EN;Lasten DIN-EN;1;0");
			dbDefs.Add("FLLOADLIBBS;FLLOADLIBBS;Loads BS-EN;Lasten BS-EN;1;0");
			dbDefs.Add("FLLOADLIBOENORM;FLLOADLIBOENORM;Loads OENorm;Lasten OENorm;1;0");
			dbDefs.Add("FLLOADLIBUSER;FLLOADLIBUSER;Loads User;Lasten User;1;1");

			List<DatabaseInfo> databases = new List<DatabaseInfo>();

			foreach (string s in dbDefs)
			{
				// Example: under LCID 1031 the first entry yields DbName ZenneliaDB, public name
				// Zennelia Projekte, DownloadAllowed false and ContainsUserData true; under any
				// other culture the public name is ZenneliaProjects.
				string[] parts = s.Split(Convert.ToChar(";"));

				string dbName = parts[0];
				string internalName = parts[1];
				string publicName = parts[2];

				if (CultureInfo.CurrentCulture.LCID == 1031)
				{
					publicName = parts[3];
				}

				int downloadAvailableInt = Convert.ToInt32(parts[4]);
				int containsUserdataInt = Convert.ToInt32(parts[5]);

				DatabaseInfo db = new DatabaseInfo(dbName, internalName, publicName);
				db.InternalName = db.AliasName; //because this value is not saved anywhere;

				db.DownloadAllowed = IntToBool(downloadAvailableInt);
				db.ContainsUserData = IntToBool(containsUserdataInt);

				databases.Add(db);
			}

			return databases;
		}

		/// <summary>
		/// Gets the database file to check for new database versioning
		/// </summary>
		/// <returns>The database check file.</returns>
		/// <param name="useInternal">If set to <c>true</c> use internal.</param>
		private static string GetDatabaseCheckFile(bool useInternal)
		{
			// useInternal true gives _databaseversions_internal.txt; false gives
			// _databaseversions.txt.
			string file = "_databaseversions";

			if (useInternal)
			{
				file += "_internal";
			}

			file += ".txt";

			return file;
		}


		/// <summary>
		/// Checks if databases must be downloaded -> using _databaseversions.txt from zenneliaData
		/// </summary>
		/// <param name="customDBPath">if this is set, all database will always get reloaded from this path, this settings will not be saved</param>
		public static void CheckDatabaseVersionsWithDownload(string customDBPath = null)
		{
			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> data = ReadConnectionsAndDatabasesFromXml();
			List<ConnectionInfo> connectionList = data.Item1;
			List<DatabaseInfo> databaseList = data.Item2;

			// Without connections there is nothing to install into, so no check file is
			// downloaded.
			if (connectionList.Count == 0)
			{
				return;
			}

			// The internal status setting decides which version list is downloaded; a failed
			// download ends the check without a message.
			string checkFile = CommonFunctions.DownloadFromZenneliaData(GetDatabaseCheckFile(Registry.Settings.GetInternalStatus()), true);

			if (!File.Exists(checkFile))
			{
				return;
			}

			string path2Db = null;
			// The target folder comes from the first used connection that does not use an alias,
			// with FBData under the root path as the fallback.
			ConnectionInfo localComputerConnection = connectionList.FirstOrDefault(c => !c.UseAlias && c.IsUsed);
			if (localComputerConnection != null)
			{
				path2Db = localComputerConnection.Path2Db;
			}

			if (string.IsNullOrEmpty(path2Db))
			{
				path2Db = Path.Combine(Settings.GetZenneliaRootPathLm(), "FBData");
			}

			// A custom path takes precedence over both and is also assigned to that connection's
			// Path2Db.
			if (!string.IsNullOrEmpty(customDBPath))
			{
				path2Db = customDBPath;

				if (localComputerConnection != null)
				{
					localComputerConnection.Path2Db = path2Db;
				}
			}

			// If the user aborts here, nothing is installed or saved; choosing Ignore replaces
			// path2Db with the result of GetNewDBPath.
			if (!CheckPath2DB(ref path2Db))
			{
				return;
			}

			// The downloaded list is copied into the database folder under the non-internal name,
			// even when the internal list was downloaded.
			string myNeededCheckFile = Path.Combine(path2Db, GetDatabaseCheckFile(false));

			if (File.Exists(checkFile))
			{
				Files.CopyFile(checkFile, myNeededCheckFile);
			}

			// Indexes are overwritten from control data first, so stored DBVersionIndex values
			// take no part in the comparison.
			SetDbIndexes(databaseList);

			CheckDBForDownload(checkFile, databaseList, connectionList, path2Db);

			//write back
			if (databaseList.Any(db => db.Status == 5))
			{
				SelroVo.Logging.Default.Error("Following databases couldn't be installed: " +
					string.Join(", ", databaseList.Where(db => db.Status == 5).Select(c => c.DbName)));
				return;
			}

			// Per-database checks run only after the save and skip the project database. They all
			// use the connection chosen above, which is null when no used non-alias connection
			// exists.
			SaveConnectionsAndDatabasesToXml(connectionList, databaseList);

			foreach (DatabaseInfo db in databaseList)
			{
				if (!db.IsZenneliaProjectDb())
				{
					CommonFunctions.CheckUsabilityForOneDatabase(localComputerConnection, db);
					CommonFunctions.CreateIndexTables(localComputerConnection, db);
				}
			}
		}


		/// <summary>
		/// For each database in the downloaded "_databaseversions.txt" text file, check if new downloaded version number is higher then current -> if yes -> set update flag
		/// </summary>
		/// <param name="checkfile">Checkfile.</param>
		/// <param name="databaseList">Database list.</param>
		/// <param name="connectionList">All connections from Xml file</param>
		/// <param name="path2Db">Path to db.</param>
		private static void CheckDBForDownload(string checkfile, List<DatabaseInfo> databaseList, List<ConnectionInfo> connectionList, string path2Db)
		{
			// Each line holds name;version. A line without a second field, or with a non-numeric
			// version, throws and aborts the whole check.
			string[] toDownload = File.ReadAllLines(checkfile);

			foreach (string line in toDownload)
			{
				string[] parts = line.Split(new char[] { ';' });
				int versionToCheckAgainst = Convert.ToInt32(parts[1]);

				string name = parts[0];

				foreach (DatabaseInfo d in databaseList)
				{
					if (d.DbName == name)
					{
						// Pass one marks an outdated database with status 5 and the new index, but
						// only if it may be downloaded and holds no user data. Example: index 3
						// and the line FLLOADLIBDIN;5 give status 5 and index 5 for a downloadable
						// library; a user-data database stays at index 3.
						if ((d.DatabaseIndex < versionToCheckAgainst))
						{
							if (d.DownloadAllowed && d.ContainsUserData == false)
							{
								d.Status = 5;
								d.DatabaseIndex = versionToCheckAgainst;
								break;
							}
						}
					}
				}

			}

			// if file does not exist, do a download as well
			foreach (DatabaseInfo d in databaseList)
			{
				string myFile = CommonFunctions.GetDataBaseFileForDb(CommonFunctions.GetConnectionFromDatabase(d, connectionList), d);

				if (!string.IsNullOrEmpty(myFile))
				{
					foreach (string line in toDownload)
					{
						string[] parts = line.Split(Convert.ToChar(";"));

						if (parts[0] == d.DbName)
						{
							if (!File.Exists(myFile))
							{
								d.Status = 5;
							}

							d.DatabaseIndex = Convert.ToInt32(parts[1]);

							break;
						}
					}
				}
			}

			// for all databases that neeed updates
			// download Database from ZenneliaData
			foreach (DatabaseInfo d in databaseList)
			{
				if (d.Status == 5)
				{
					if (CommonFunctions.InstallDatabaseFile(CommonFunctions.GetInstallNameForDb(CommonFunctions.GetConnectionFromDatabase(d, connectionList), d), 
						path2Db, d.DatabaseIndex))
					{
						d.Status = 0;
					}
				}
			}
		}


		/// <summary>
		/// Sets the database index of each database in the list from the control data
		/// </summary>
		/// <param name="databaseList"> The database list.</param>
		private static void SetDbIndexes(List<DatabaseInfo> databaseList)
		{
			// Replaces each DatabaseIndex with the value GetDatabaseIndexFromControl returns for
			// its DbName.
			foreach (DatabaseInfo d in databaseList)
			{
				string dbName = d.DbName;

				int index = CommonFunctions.GetDatabaseIndexFromControl(dbName);

				d.DatabaseIndex = index;
			}
		}
		
		/// <summary>
		/// Check if path to the database is valid, if not inform user with options to change path, abort download or ignore this error
		/// </summary>
        /// <param name="path2Db">The path to the database folder that should be checked</param>
		/// <returns>False if user aborts download, true if not</returns>
        private static bool CheckPath2DB(ref string path2Db)
		{
			// Loops until the folder exists or the user decides. Retry shows the message again,
			// Ignore takes GetNewDBPath's path without checking it and returns true, and Abort
			// returns false.
			bool redo = true;

			do
			{
				if (Directory.Exists(path2Db))
				{
					break;
				}

				StringBuilder message = new StringBuilder(string.Format(Resources.DatabaseFolderNotFound1, path2Db));
				message.AppendLine();
				message.AppendLine(Resources.DatabaseFolderNotFound2);
				message.AppendLine();
				message.AppendLine(Resources.DatabaseFolderNotFound3);
				message.AppendLine();
				message.AppendLine(Resources.DatabaseFolderNotFound4);

				switch (MessageBox.Show(message.ToString(), Resources.DatabaseCheck, MessageBoxButtons.AbortRetryIgnore))
				{
					case DialogResult.Ignore:
						path2Db = GetNewDBPath();
						redo = false;
						break;

					case DialogResult.Abort:
						return false;
				}
				// else redo
			}
			while (redo);

			return true;
		}


		/// <summary>
		/// Checks existence of a database and if one is not found switches setting to the new default path
		/// </summary>
		/// <returns>The new data base path.</returns>
		private static string GetNewDBPath()
		{
			string rootPath = Settings.GetZenneliaRootPathLm();

			// Falls back to C:\ZenneliaDB and creates it when the configured root does not exist.
			// The FBData subfolder is not created here.
			if (!Directory.Exists(rootPath))
			{
				rootPath = "C:\\ZenneliaDB";

				if (!Directory.Exists(rootPath))
				{
					Directory.CreateDirectory(rootPath);
				}
			}

			// Example: an existing configured root D:\Data gives D:\Data\FBData, and an absent one
			// gives C:\ZenneliaDB\FBData.
			return Path.Combine(rootPath, "FBData");
		}

		#endregion


		#region GET

		/// <summary>
		/// Each call parses the whole file; fetching both lists through these two methods reads it
		/// twice, while ReadConnectionsAndDatabasesFromXml returns both from one read.
		/// </summary>
		public static List<ConnectionInfo> GetConnectionList()
		{
			return ReadConnectionsAndDatabasesFromXml().Item1;
		}

		public static List<DatabaseInfo> GetDatabaseList()
		{
			return ReadConnectionsAndDatabasesFromXml().Item2;
		}

		#endregion

		#region DELETE

		/// <summary>
		/// Deletes a connection from the connection list. If a database is linked no deletion will be done
		/// </summary>
		/// <param name="guidToDelete">The GUID of the connection to be deleted</param>
		/// <param name="frm">Connection management form. Only used as owner of the error message box.</param>
		/// <param name="ignoreInUse">True forces deletion (no check if connection is used by a database</param>
		public static void DeleteConnection(string guidToDelete, Form frm = null, bool ignoreInUse = false)
		{
			Tuple<List<ConnectionInfo>, List<DatabaseInfo>> data = ReadConnectionsAndDatabasesFromXml();
			List<ConnectionInfo> connectionList = data.Item1;
			List<DatabaseInfo> databaseList = data.Item2;

			// guidIsUsed is cleared when any database refers to the Guid as primary or alternate
			// connection; a cleared value stops the deletion with a message owned by frm.
			// ignoreInUse skips this scan.
			bool guidIsUsed = true;

			if (!ignoreInUse)
			{
				foreach (DatabaseInfo db in databaseList)
				{
					if (db.ConnectionGuid == guidToDelete)
					{
						guidIsUsed = false;
					}

					if (db.AlternateConnectionGuid == guidToDelete)
					{
						guidIsUsed = false;
					}
				}
			}

			if (!guidIsUsed)
			{
				MessageBox.Show(frm, Resources.ConnectionInUse);
				return;
			}

			// Only the first matching connection is removed; breaking right after Remove stops
			// enumeration of the changed list. The file is saved even when no connection matched.
			foreach (ConnectionInfo cn in connectionList)
			{
				if (cn.Guid == guidToDelete)
				{
					connectionList.Remove(cn);
					break;
				}
			}

			SaveConnectionsAndDatabasesToXml(connectionList, databaseList);
		}

		#endregion

		#region Helper Functions

		/// <summary>
		/// Flags are saved as 1 or 0; IntToBool reads any nonzero value as true.
		/// </summary>
		private static int BoolToInt(bool v)
		{
			return (v ? 1 : 0);
		}

		private static bool IntToBool(int i)
		{
			return (i != 0);
		}

		#endregion
	}
}
