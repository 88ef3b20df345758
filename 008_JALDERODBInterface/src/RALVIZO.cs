/*
 * Defines the base class for database providers and a static factory that finds and instantiates
 * them by reflection. The factory maps a lowercase provider key to an assembly name, loads that
 * assembly and creates the types that implement IRalvizoProvider. Connection details come from one
 * of three places: the XML connection list through FLConnectionList, where a registry value picks
 * the primary or alternate connection; an older server list as a fallback; or settings values
 * passed straight in. The base class supplies CLR-to-SQL type mapping for column definitions, an
 * opt-in trace log saved as XML, progress events, and default answers for schema queries.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using NLog;
#pragma warning disable 1998

namespace JALDERO.DB.Interface
{
	/// <summary>
	/// Pairs the SQL type name used in DDL with the matching SqlDbType for one CLR type.
	/// </summary>
	public class FlDataType
	{
		public string Name { get; set; }
		public SqlDbType Type { get; set; }
	}

	public abstract class RalvizoProvider
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Maps CLR types to column types. Only short and float are filled here, and derived
		/// providers can add more since the field is protected. Looking up an unmapped type throws
		/// KeyNotFoundException.
		/// </summary>
		protected System.Collections.Generic.Dictionary<Type, FlDataType> MDict;
		/// <summary>
		/// Set by TraceBegin and cleared by TraceEnd. While it is null, Trace records nothing.
		/// </summary>
		private Stopwatch? _mStopWatch;
		/// <summary>
		/// Null until TraceStart is called. While it is null, every trace method returns without
		/// doing anything.
		/// </summary>
		private System.Collections.Generic.List<string>? _mTraceLogs;

		protected RalvizoProvider(string name, string dbName, string username, string pw, bool useAlias)
		{
			Name = name;
			DbName = dbName;
			Password = pw;
			UserName = username;
			UseAlias = useAlias;

			MDict = new System.Collections.Generic.Dictionary<Type, FlDataType>
			{
				{ typeof(short),  new FlDataType { Name = "SMALLINT", Type = SqlDbType.SmallInt } },
				{ typeof(float),	new FlDataType { Name = "FLOAT", Type = SqlDbType.Float } }
			};
			// The TransactionWait registry value defaults to 1. Any value above 0 turns waiting
			// on, and 0 or below turns it off.
			TransactionWait = Zennelia.Common.Registry.GetSettings("TransactionWait", 1) > 0;
		}

		public virtual bool TableExist(string name)
		{
			return false;
		}

		public abstract void SetColumnSize(string tableName, string columnName, int size);
		public string FolderPath { get; set; }
		public int Port { get; set; }
		public int SyncPort { get; set; }
		public int DbMode { get; set; }
		public bool CheckFoldersToServer { get; set; }
 
		public bool TransactionWait { get; private set; }

		public string DbName { get; }
		// ReSharper disable once InconsistentNaming
		public string ServerPublicName { get; set; }
		
		// ReSharper disable once InconsistentNaming
		public string Password { get; protected set; }
		
		// ReSharper disable once InconsistentNaming
		public bool UseAlias { get; protected set; }
		
		// ReSharper disable once InconsistentNaming
		public bool Pooling { get; set; }
		
		// ReSharper disable once InconsistentNaming
		public bool IntegratedSecurity { get; set; }
		
		// ReSharper disable once InconsistentNaming
		public string UserName { get; protected set; }
		
		// ReSharper disable once InconsistentNaming
		public string Name { get; protected set; }

		public SqlDbType GetDbType(Type t)
		{
			return MDict[t].Type;
		}

		/// <summary>
		/// A type name containing the placeholder XXX gets the length spliced in, using 255 when
		/// maxLength is 0 or negative. For example, "VARCHAR(XXX)" with maxLength 0 becomes
		/// "VARCHAR(255)". Names without XXX are returned as stored.
		/// </summary>
		public string GetType(Type t, int maxLength)
		{
			string s = MDict[t].Name;
			if (s.Contains("XXX"))
			{
				if (maxLength <= 0)
				{
					maxLength = 255;
				}
				s = s.Replace("XXX", maxLength.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			}
			return s;
		}

		public string ServiceName { get; set; }

		public abstract DataRow? GetTableRow(string sel);

		/// <summary>
		/// The base version returns -1 for every column, so callers get no size unless a derived
		/// provider overrides it.
		/// </summary>
		public virtual int GetColumnSize(string tableName, string columnName)
		{
			return -1;
		}

		public virtual bool ColumnExists(string tableName, string columnName)
		{
			return false;
		}

		/// <summary>
		/// The base ColumnExists always answers false, so without an override the ALTER is issued
		/// every time. For a short column named Width on table T, the command is "ALTER TABLE T ADD
		/// Width SMALLINT". It runs through the derived ExecuteCommand, and its result is ignored.
		/// </summary>
		public void AddTableColumn(string collName, ItemType it)
		{
			if (!ColumnExists(collName, it.Name))
			{
				string typStr = GetType(it.DataType, it.MaxLength);
				string aCmdStr = "ALTER TABLE " + collName + " ADD " + it.Name + " " + typStr;
				ExecuteCommand(aCmdStr);
			}
		}

		/// <summary>
		/// release unmanaged objects
		/// </summary>
		public virtual void Dispose()
		{
		}

		public abstract bool ExecuteCommand(string cmdStr);

		/// <summary>
		/// Records only while a stopwatch runs, that is, between TraceBegin and TraceEnd. A null
		/// command is stored as an empty string.
		/// </summary>
		public void Trace(string cmd)
		{
			if (_mTraceLogs == null || _mStopWatch == null)
				return;

			string command = cmd ?? "";
			_mTraceLogs.Add(command);
		}

		/// <summary>
		/// Each call starts a fresh stopwatch, so a second TraceBegin before TraceEnd restarts the
		/// timing.
		/// </summary>
		public void TraceBegin(string name)
		{
			if (_mTraceLogs == null)
				return;

			_mStopWatch = Stopwatch.StartNew();
			string command = "Begin: " + name;
			_mTraceLogs.Add(command);
		}

		/// <summary>
		/// Appends the milliseconds since the last TraceBegin, for example "End: Load (42ms)". It
		/// then clears the stopwatch, so Trace calls are dropped until the next TraceBegin.
		/// </summary>
		public void TraceEnd(string name)
		{
			if (_mTraceLogs == null || _mStopWatch == null)
				return;

			string command = $"End: {name} ({_mStopWatch.ElapsedMilliseconds}ms)";
			_mTraceLogs.Add(command);
			_mStopWatch = null;
		}

		/// <summary>
		/// Must run before any other trace method. Calling it again discards the entries collected
		/// so far.
		/// </summary>
		public void TraceStart()
		{
			_mTraceLogs = new System.Collections.Generic.List<string>();
		}

		/// <summary>
		/// Writes each entry as a Log element with a Msg attribute under a Logs root, in DBIntf.log
		/// in the temporary folder, replacing any earlier file. The in-memory list is kept
		/// afterwards.
		/// </summary>
		public void TraceSaveLog()
		{
			if (_mTraceLogs == null)
				return;

			var aWriter = new System.Xml.XmlTextWriter(System.IO.Path.Combine(Zennelia.Environment.TmpPath, "DBIntf.log"), Encoding.UTF8)
			{
				Formatting = System.Xml.Formatting.Indented
			};
			using (aWriter)
			{
				aWriter.WriteStartDocument();
				aWriter.WriteStartElement("Logs");

				foreach (string message in _mTraceLogs)
				{
					aWriter.WriteStartElement("Log");
					aWriter.WriteAttributeString("Msg", message);
					aWriter.WriteEndElement();
				}
				aWriter.WriteEndElement();
				aWriter.WriteEndDocument();
				aWriter.Close();
			}
		}

		/// <summary>
		/// Logs the exception at error level with label as the message. The empty array holds the
		/// format arguments.
		/// </summary>
		protected void TraceException(Exception e, string label)
		{
			Logger.Log(LogLevel.Error, e, label, []);
		}

		public event Progress? ProgressStep;
		public event ProgressMax? ProgressMaxStep;

		public virtual void AddTables(DataSet s)
		{
		}

		/// <summary>
		/// Raises ProgressStep only when a handler is attached, so derived classes can report
		/// progress without checking.
		/// </summary>
		protected void SetProgressStep(int step)
		{
			ProgressStep?.Invoke(step);
		}

		protected void SetProgressMaxStep(int maxStep)
		{
			ProgressMaxStep?.Invoke(maxStep);
		}

		protected int MProcessStep;

		// ReSharper disable once InconsistentNaming
		public void Open()
		{
		}

		// ReSharper disable once InconsistentNaming
		public bool IsOpen()
		{
			return false;
		}

		// ReSharper disable once InconsistentNaming
		public void Close()
		{
		}
	}

	public static class RalvizoProviderFactory
	{
		/// <summary>
		/// Selects which database entry to open; DbName maps each value to its internal name in the
		/// connection list.
		/// </summary>
		public enum DbType
		{
			ProjectDb,
			CrossSectionDb,
			UserCrossSectionDb,
			LoadLibDb,
			LoadLibDinDb,
			LoadLibOenormDb,
			LoadLibUserDb
		}

		/// <summary>
		/// Cache that SelectProvider looks up by provider type; this class only reads it.
		/// </summary>
		public static System.Collections.Generic.Dictionary<Type, IRalvizoProvider> MProviders = new System.Collections.Generic.Dictionary<Type, IRalvizoProvider>();

		/// <summary>
		/// Maps lowercase provider keys to assembly display names. Create lowercases its key before
		/// the lookup, and mysql and mariadb load the same assembly.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, string> MProviderAssemblyNames=new System.Collections.Generic.Dictionary<string, string>();
		private static readonly Logger Logger;

		/// <summary>
		/// The static constructor runs before any factory member is used, so the resolver is
		/// registered before any provider assembly loads.
		/// </summary>
		static RalvizoProviderFactory()
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
         
			MProviderAssemblyNames.Add("firebird", "FL.DB.IntfFirebird, Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("firebird4", "FL.DB.IntfFirebird4, Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("mysql", "FL.DB.IntfMariaDB,    Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("access", "FL.DB.IntfAccess,   Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("mssql", "FL.DB.IntfMsSQL,    Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("excel", "FL.DB.IntfExcel,    Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("sqlce", "FL.DB.IntfSQLCe,    Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("sqlce4", "FL.DB.IntfSQLCe4,   Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("mariadb", "FL.DB.IntfMariaDB,   Version=4.20252.310.0, Culture=neutral");
			MProviderAssemblyNames.Add("sqlite", "FL.DB.IntfSqLite,   Version=4.20252.310.0, Culture=neutral");
			Logger = LogManager.GetCurrentClassLogger();
		}

		/// <summary>
		/// Returns null for an unknown key, which Create turns into an unsupported-provider
		/// exception.
		/// </summary>
		private static string GetProviderAssemblyName(string provName)
		{
			string? assemblyName;
			MProviderAssemblyNames.TryGetValue(provName, out assemblyName);
			return assemblyName;
		}

		/// <summary>
		/// Matches interfaces by their full type name string rather than by Type identity.
		/// </summary>
		private static bool MyInterfaceFilter(Type typeObj, object criteriaObj)
		{
			if (typeObj.ToString() == criteriaObj.ToString())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The type needs a public constructor taking name, server, user, password and useAlias in
		/// that order, or Activator throws. Port and pooling are set afterwards through properties.
		/// </summary>
		public static IRalvizoProvider GiveProvider(Type typ, string name, string server, string user, string pw, bool useAlias, int port, bool pooling)
		{
			var provider = (IRalvizoProvider)Activator.CreateInstance(typ, name, server, user, pw, useAlias);
			provider.Port = port;
			provider.Pooling = pooling;
			return provider;
		}

		[Obsolete("Bitte Überladung ohne Argumente oder die mit vollständiger Parameterliste verwenden!")]
		public static IRalvizoProvider Create(string name, string server)
		{
			string provName = FLSettings.Provider();
			string user = FLSettings.DBUser();
			string pw = FLSettings.DBPassword();
			bool useAlias = FLSettings.UseAlias();
			return Create(name, server, provName, user, pw, useAlias);
		}

		/// <summary>
		/// Opens the project database from the user's connection list, without the delayed
		/// alternate check.
		/// </summary>
		public static IRalvizoProvider Create()
		{
			return Create(DbType.ProjectDb, false, null);
		}

		public static IRalvizoProvider Create(bool admin)
		{
			return Create(DbType.ProjectDb, admin, null);
		}

		public static IRalvizoProvider Create(bool admin, bool delayedCheck)
		{
			return Create(DbType.ProjectDb, admin, null, delayedCheck);
		}

		public static IRalvizoProvider Create(DbType type)
		{
			return Create(type, false, null);
		}

		public static IRalvizoProvider Create(DbType templateType, string dbName)
		{
			return Create(templateType, false, dbName);
		}

		/// <summary>
		/// Only the project and the two cross-section types pick a settings path; other types start
		/// with an empty path. A non-empty newDbName replaces the path, and the provider key is
		/// fixed to MySQL with aliases on.
		/// </summary>
		private static IRalvizoProvider CreateByRegistry(DbType type, bool admin, string newDbName)
		{
			string path = "";
			switch (type)
			{
				case DbType.ProjectDb:
					path = FLSettings.ProjectDbPath();
					break;
				case DbType.CrossSectionDb:
					path = FLSettings.CrossSectionPath();
					break;
				case DbType.UserCrossSectionDb:
					path = FLSettings.CrossSectionUserPath();
					break;
			}

			if (!string.IsNullOrEmpty(newDbName))
			{
				path = newDbName;
			}
			string server = FLSettings.Server();
			string user = FLSettings.DBUser();
			string pw = FLSettings.DBPassword();
			int port = FLSettings.Port;
			return (Create(path, server, "MySQL", user, pw, true, port));
		}

		/// <summary>
		/// A non-empty newDbName overrides the mapped name. Values outside the listed cases give an
		/// empty string.
		/// </summary>
		private static string DbName(DbType type, string newDbName)
		{
			string Name = "";
			switch (type)
			{
				case DbType.ProjectDb:
					Name = "FRILODATABASE";
					break;
				case DbType.CrossSectionDb:
					Name = "FRILOCROSSSECTIONS";
					break;
				case DbType.UserCrossSectionDb:
					Name = "USERCROSSSECTIONS";
					break;
				case DbType.LoadLibDb:
					Name = "FLLOADLIBBS";
					break;
				case DbType.LoadLibDinDb:
					Name = "FLLOADLIBDIN";
					break;
				case DbType.LoadLibOenormDb:
					Name = "FLLOADLIBOENORM";
					break;
				case DbType.LoadLibUserDb:
					Name = "FLLOADLIBUSER";
					break;
			}
			if (!string.IsNullOrEmpty(newDbName))
			{
				Name = newDbName;
			}

			return Name;
		}

		public static System.Collections.Generic.IEnumerable<IFlDatabase> GetDatabases(DbType type)
		{
			// Always reads the admin list in the common application data folder.
			var svrList = new FLConnectionList(true);
			string Name = DbName(type, null);
			return svrList.GetDatabases(Name);
		}

		public static System.Collections.Generic.IEnumerable<IFlConnection> GetConnections(bool admin)
		{
			var svrList = new FLConnectionList(admin);
			return svrList.GetConnections();
		}

		public static IRalvizoProvider NewProvider(IFlDatabase dbi)
		{
			// Returns null for any IFlDatabase that is not an FLDatabase.
			if (dbi is not FLDatabase db)
				return null;

			IFlConnection conn = db.Connection;
			return ProviderFromConnection(conn, db);
		}

		/// <summary>
		/// Lets the caller choose the connection, such as the alternate one, instead of the
		/// database's primary.
		/// </summary>
		public static IRalvizoProvider NewProvider(IFlConnection conn, IFlDatabase dbi)
		{
			if (dbi is not FLDatabase db)
				return null;
			return ProviderFromConnection(conn, db);
		}

		private static IRalvizoProvider CreateByList(DbType type, bool admin, string newDbName, bool delayedCheck)
		{
			// The old-format server list is created up front and disposed on every exit path, even
			// when the XML connection list is used.
			using (var svrsettings = new FLServerList(admin))
			{
				FLConnectionList svrList;
				try
				{
					svrList = new FLConnectionList(admin);
				}
				catch (Exception e)
				{
					throw new FLInterfaceException("Error reading ini-file ", e);
				}
				// The XML connection list wins. The old server list is tried only when the XML
				// file is missing, and if neither exists the exception names the expected XML
				// path.
				if (svrList.Exists())
				{
					string databaseName = DbName(type, newDbName);

					FLDatabase dbInfo;
					try
					{
						dbInfo = svrList.GetDatabase(databaseName);
					}
					catch (Exception e)
					{
						throw new FLInterfaceException("Error getting connection data for " + databaseName, e);
					}

					if (dbInfo != null)
					{
						// An AlternateDB value of 1 selects the alternate connection; any other
						// value uses the primary.
						int altSetting = Zennelia.Common.Registry.GetSettings("AlternateDB", 0);

						// A value of 2 is re-read every 200 ms until it changes, for at most 30
						// reads. The wait therefore tops out near 5.8 seconds (29 sleeps), and a
						// value still at 2 falls back to the primary connection.
						if (delayedCheck)
						{
							int i = 0;
							do
							{
								if (i > 0)
								{
									System.Threading.Thread.Sleep(200);
								}

								altSetting = Zennelia.Common.Registry.GetSettings("AlternateDB", 0);
								i += 1;
							} while (altSetting == 2 && i < 30);
						}

						IFlConnection connection;
						connection = altSetting == 1 ? dbInfo.AlternateConnection : dbInfo.Connection;

						if (connection != null)
						{
							return ProviderFromConnection(connection, dbInfo);
						}
						else
						{
							throw new FLInterfaceException("No valid connection specified for " + databaseName);
						}
					}
					else
					{
						throw new FLInterfaceException("Error in database specification for '" + databaseName + "' in connection list !");
					}
				}
				else if (svrsettings.Exists())
				{
					// try entries from old registry lists...
					int svrIndex = Zennelia.Common.Registry.GetSettings("ServerIndex", -1);
					try
					{
						// When Check fails this returns null, leaving only a trace entry. IO
						// errors are wrapped in FLInterfaceException.
						if (svrsettings.Check(svrIndex, type, newDbName))
						{
							return svrsettings.SelectedProvider;
						}
						else
						{
							Logger.Trace("No provider created !");
						}

					}
					catch (System.IO.IOException e)
					{
						throw new FLInterfaceException(e.ToString(), e);
					}
				}
				else
				{
					throw new FLInterfaceException("server/connection list missing : " + svrList.FullListPath);
				}
			}
			return null;
		}

		/// <summary>
		/// Decrypts the coded password when present, otherwise uses an empty password. With
		/// aliases, the alias name is the database path. Without them, Path2Db "C:\Data", Name
		/// "Proj" and extension ".fdb" give "C:\Data\Proj.fdb", and a null Path2Db makes
		/// Path.Combine throw. Pooling follows the ConnectionPooling registry value, which is on by
		/// default.
		/// </summary>
		private static IRalvizoProvider ProviderFromConnection(IFlConnection conn, FLDatabase db)
		{
			var encrypter = new Zennelia.Security.Encrypter();
			string pass = !string.IsNullOrEmpty(conn.PasswordCoded)
				? encrypter.Decrypt(conn.PasswordCoded)
				: "";

			bool useAlias = conn.UseAlias;

			string path = useAlias ? db.AliasName : System.IO.Path.Combine(conn.Path2Db, db.Name + conn.DbFileExtension);

			bool pooling = Zennelia.Common.Registry.GetSettings("ConnectionPooling", 1) > 0;
			var prov = Create(path, conn.ServerName, conn.Provider, conn.User, pass, useAlias, conn.ServerPort, pooling);
			// Create returns null when the assembly holds no matching type, and that case becomes
			// an exception here.
			if (prov != null)
			{
				prov.ServerPublicName = conn.PublicName;
				prov.DbMode = (int)conn.DBMode;
				prov.FolderPath = conn.ProjectFolderPath;
				prov.ServiceName = conn.ServiceName;
				prov.IntegratedSecurity = conn.IntegratedSecurity;
				return prov;
			}

			throw new FLInterfaceException("Error creating database provider : " + path);
		}

		public static IRalvizoProvider Create(DbType type, bool admin, string newDbName)
		{
			return CreateByList(type, admin, newDbName, false);
		}

		public static IRalvizoProvider Create(DbType type, bool admin, string newDbName, bool delayedCheck)
		{
			return CreateByList(type, admin, newDbName, delayedCheck);
		}

		public static IRalvizoProvider Create(string name, string server, string provName, string user, string pw)
		{
			return Create(name, server, provName, user, pw, FLSettings.UseAlias());
		}

		public static IRalvizoProvider Create(string name, string server, string provName, string user, string pw, bool useAlias)
		{
			return Create(name, server, provName, user, pw, useAlias, FLSettings.Port);
		}

		public static IRalvizoProvider Create(string name, string server, string provName, string user, string pw, bool useAlias, int port)
		{
			return Create(name, server, provName, user, pw, useAlias, port, true);
		}

		/// <summary>
		/// Probes only the MySQL subfolder beside this assembly for the requested name plus ".dll".
		/// Returning null lets the runtime's normal load failure stand.
		/// </summary>
		private static Assembly? OnResolveAssembly(object? sender, ResolveEventArgs args)
		{
			Assembly? assembly = null;
			Assembly resolverAssembly = Assembly.GetExecutingAssembly();
			AssemblyName assemblyName = new AssemblyName(args.Name);
			string? assemblyFolder = System.IO.Path.GetDirectoryName(resolverAssembly.Location);
			if (assemblyFolder != null)
			{
				string assemblyPath = System.IO.Path.Combine(assemblyFolder, "MySQL");

				string assemblyFileName = assemblyName.Name + ".dll";
				string path = System.IO.Path.Combine(assemblyPath, assemblyFileName);
				if (System.IO.File.Exists(path))
				{
					assembly = Assembly.LoadFrom(path);
				}
			}

			return assembly;
		}

		public static IRalvizoProvider Create(string name, string server, string provName, string user, string pw, bool useAlias, int port, bool pooling)
		{
			// The password is logged as *** in place of its value.
			Logger.Trace("Create provider '" + name + "' '" + server + "' '" + provName + "' '" + user + "' '***' '" + useAlias.ToString() + " " + port.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// provName must not be null. Lowercasing makes any casing of a key match, so "SQLite"
			// finds the sqlite entry.
			string assemblyName = GetProviderAssemblyName(provName.ToLower());
			IRalvizoProvider DbProvider = null;

			if (!string.IsNullOrEmpty(assemblyName))
			{
				try
				{
					// Every type that implements IRalvizoProvider is instantiated; when there are
					// several, the last one found is returned.
					Type[] typs = Assembly.Load(assemblyName).GetTypes();
					var myFilter = new TypeFilter(MyInterfaceFilter);
					foreach (Type theType in typs)
					{
						if (theType.FindInterfaces(myFilter, "JALDERO.DB.Interface.IRalvizoProvider").Length > 0)
						{
							DbProvider = GiveProvider(theType, name, server, user, pw, useAlias, port, pooling);
						}
					}
				}
				catch (TargetInvocationException e)
				{
					throw new FLInterfaceException(e.ToString(), e);
				}
				catch (Exception e)
				{
					throw new FLInterfaceException(e.ToString(), e);
				}
				Logger.Trace("Created provider = " + DbProvider?.Name);
			}
			else
			{
				throw new FLInterfaceException("Datenbank '" + provName + "' wird mit dieser Installation nicht unterstützt!");
			}
			return DbProvider;
		}

		/// <summary>
		/// Uses the provider key from the settings, not a parameter. The outer loop runs once per
		/// FL.DB.Intf*.DLL file in the program folder, and each pass loads the configured assembly.
		/// With no such files, no provider is made and an exception follows.
		/// </summary>
		public static IRalvizoProvider SelectProvider(string name, string server)
		{
			IRalvizoProvider dbProvider = null;
			string[] providerAssemblies = System.IO.Directory.GetFiles(Zennelia.Environment.ExePath, "FL.DB.Intf*.DLL");
			object provName = FLSettings.Provider();
			string assemblyName = GetProviderAssemblyName(Convert.ToString(provName).ToLower());
			foreach (string _ in providerAssemblies)
			{
				Type[] typs = Assembly.Load(assemblyName).GetTypes();
				var myFilter = new TypeFilter(MyInterfaceFilter);

				foreach (Type theType in typs)
				{
					if (theType.FindInterfaces(myFilter, "JALDERO.DB.Interface.IRalvizoProvider").Length > 0)
					{
						try
						{
							// A cached provider is reused when the cache holds the type. A missing
							// key throws inside the try and leaves dbProvider unchanged, so a new
							// one is built only while it is still null.
							dbProvider = MProviders.Count > 0 ? MProviders[theType] : null;
						}
						catch (Exception)
						{
							// ignored
						}
						if (dbProvider == null)
						{
							// Credentials, alias flag, port and pooling are read fresh from the
							// settings and registry for each new instance.
							string user = FLSettings.DBUser();
							string pw = FLSettings.DBPassword();
							bool useAlias = FLSettings.UseAlias();
							bool pooling = Zennelia.Common.Registry.GetSettings("ConnectionPooling", 1) > 0;
							dbProvider = GiveProvider(theType, name, server, user, pw, useAlias, FLSettings.Port, pooling);
						}
					}
				}
			}
			if (dbProvider == null)
			{
				if (provName != null)
				{
					throw new FLInterfaceException("Provider <" + provName + "> nicht unterstützt !");
				}

				throw new FLInterfaceException("Kein Provider !");
			}
			return dbProvider;
		}
	}

	public class FLInterfaceException : Exception
	{
		/// <summary>
		/// Appends the parameters on a new line. "Bad query" with para "id=5" gives "Bad query", a
		/// newline, then "Parameters='id=5'".
		/// </summary>
		public FLInterfaceException(string mess, string para, Exception e) : base(mess + Environment.NewLine + "Parameters='" + para + "'", e)
		{
		}

		public FLInterfaceException(string mess, Exception e) : base(mess, e)
		{
		}

		public FLInterfaceException(string mess) : base(mess)
		{
		}
	}
}
