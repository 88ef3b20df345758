/*
 * Declares the contracts of the database layer. It covers a settable record of one connection
 * entry, a list that returns databases for an internal name, and IRalvizoProvider, the
 * per-provider API for commands, table and row handling, schema checks and tracing. The file also
 * holds two progress delegates used by that interface's events and the column descriptor ItemType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace JALDERO.DB.Interface
{
    /// <summary>
    /// Settable description of one configured connection. It exposes PasswordCoded where the
    /// provider exposes Password, and it types the database mode as RALVIZOMode where the provider
    /// uses an int.
    /// </summary>
    public interface IFlConnection
    {
        // Static data about a connection entry
        string ServerName { get; set; }
        string PublicName { get; set; }
        string ServiceName { get; set; }
        string User { get; set; }
        string PasswordCoded { get; set; }
        string Path2Db { get; set; }
        string DbFileExtension { get; set; }
        string Provider { get; set; }
        string ProjectFolderPath { get; set; }
        int ServerPort { get; set; }
        int SyncServerPort { get; set; }
        bool UseAlias { get; set; }
        bool Pooling { get; set; }
        bool IntegratedSecurity { get; set; }
        FLSettings.RALVIZOMode DBMode { get; set; }
    }

    public interface IFlConnectionList
    {
        IEnumerable<IFlDatabase> GetDatabases(string internalName);
    }

    public interface IFlDatabase
    {
        string Name { get; set; }
    }

    

// database abstraction layer interface
    public delegate void Progress(int step);

    /// <summary>
    /// Handler type for ProgressMaxStep, receiving an int maxStep; ProgressStep uses Progress,
    /// which receives an int step.
    /// </summary>
    public delegate void ProgressMax(int maxStep);

    /// <summary>
    /// Common database access for each supported provider. FLServerList creates instances through
    /// RalvizoProviderFactory and fills in the settable properties after creation.
    /// </summary>
    public interface IRalvizoProvider
    {
        void Dispose();
        event Progress ProgressStep;
        event ProgressMax ProgressMaxStep;


        bool ExecuteCommand(String cmd);
        object ExecuteScalar(string cmd);
        void CheckExist();
        bool CheckUsable();
        void Upgrade();

        /// <summary>
        /// Marked Obsolete without the error flag, as are IsOpen and Close, so existing calls still
        /// build but are flagged.
        /// </summary>
        [Obsolete("please remove.")] void Open();
        [Obsolete("please remove.")] bool IsOpen();
        [Obsolete("please remove.")] void Close();

        DataTable GetTableListSelect(string sel);
        void AddTables(DataSet s);
        DataTable GetTableListSelect(string name, string sel, string constraint);
        DataTable GetTableListSelect(string sel, string constraint, string order, int limit);
        DataRow GetTableRow(string sel);

        bool TableExist(DataTable t);
        bool TableExist(string name);
        bool ColumnExists(string tableName, string columnName);

        bool CheckConnection();

        int CheckTableExist(DataTable t, bool autoId, string indexColumn, List<string> constraints);

        void AddTableRow(ref DataRow row, DataTable table, string key, string val);
        void AddTableRow(DataRow row, DataTable table);
        /// <summary>
        /// The column's name, .NET type and maximum length arrive together in one ItemType.
        /// </summary>
        void AddTableColumn(string collName, ItemType col);
        
        void SetColumnSize(string tableName, string columnName, int size);
        int GetColumnSize(string tableName, string columnName);
        
        void UpdateTableRow(DataTable table, DataRow row, string key);

        void RemoveTable(string name);

        void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints);

        DataRow FindTableRowToId(string tableName, string id, string key, string cols);
        DataRow FindTableRowToId(string tableName, int id, string key);

        bool RemoveTableRow(DataRow row, DataTable table, string key);

        DataTable GetFirstTableRow(string tableName);

        // factory method for connections
        IDbConnection NewConnection();

        // factory method for commands
        DbCommand NewCommand(string cmdStr, DbConnection conn);

        // factory method for parameters
        DbParameter NewParameter(string parName, DbType t, int size, string srcColumn);

        // factory method for DataAdapter
        DbDataAdapter NewAdapter(string selStr, IDbConnection conn);

        // factory method for DataAdapter
        DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd);

        /// <summary>
        /// Settable, yet FLServerList hands the port to the factory at creation rather than setting
        /// it here.
        /// </summary>
        int Port { get; set; }

        // returns the operator for modulo
        string Modulo(string op1, int op2);

        string Upper { get; }

        // Returns the name for Windows File Operations with db
        string DbName { get; }

        string Password { get; }

        string ServerName { get; }

        string Name { get; }
        string ServerPublicName { get; set; }
        string ServiceName { get; set; }
        string FolderPath { get; set; }

        /// <summary>
        /// FLServerList stores the raw dbmode number from the server list here, with no mapping to
        /// RALVIZOMode.
        /// </summary>
        int DbMode { get; set; }
        string UserName { get; }
        int SyncPort { get; set; }
        /// <summary>
        /// FLServerList sets this to true only for a checkFoldersToServer value of 2.
        /// </summary>
        bool CheckFoldersToServer { get; set; }
        /// <summary>
        /// Connection specific Parameters
        /// </summary>
        bool Pooling { get; set; }

        /// <summary>
        /// Read-only; FLServerList passes the alias choice to the factory when it creates the
        /// provider.
        /// </summary>
        bool UseAlias { get; }
        bool IntegratedSecurity { get; set; }

        string ConnectionString { get; }
        string ServerVersion { get; }

        //Tracing

        void TraceStart();
        void TraceBegin(string name);
        void TraceEnd(string name);

        void TraceSaveLog();
    }

    /// <summary>
    /// Column description taken by AddTableColumn, holding the name, the .NET type and the maximum
    /// length.
    /// </summary>
    public class ItemType
    {
        public string Name { get; set; }
        public Type DataType { get; set; }
        public int MaxLength { get; set; }
    }
}
