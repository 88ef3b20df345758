/*
 * Adapts the SQL Server Compact base provider to the IRalvizoProvider interface. The constructor
 * passes "SQLCe" as the provider kind to the base, and NewFactory returns the SQL CE ADO.NET
 * factory. Every other member shown implements the interface explicitly and forwards straight to
 * the base member of the same name. Explicit members can only be reached through an
 * IRalvizoProvider reference, while code holding the concrete type calls the base members
 * directly.
 */
namespace JALDERO.DB.IntfSQLCe {
    using System;
    using System.Data.SqlServerCe;
    using System.Data.Common;
    using JALDERO.DB;
    using JALDERO.DB.Interface;


    public class RalvizoProviderSqlCe : RalvizoProviderSqlCeBase, IRalvizoProvider {

        /// <summary>
        /// The connection settings go to the base unchanged, and the leading "SQLCe" argument is
        /// supplied here so callers of this class never pass it.
        /// </summary>
        public RalvizoProviderSqlCe(string dbName, string server, string username, string pw, bool useAlias) : 
            base("SQLCe", dbName, server, username, pw, useAlias) {
        }

        /// <summary>
        /// Returns the static SqlCeProviderFactory singleton instead of building a new object, so
        /// repeated calls return the same instance. Callers use it to create SQL CE connections,
        /// commands and adapters.
        /// </summary>
        public DbProviderFactory NewFactory() {
            return (SqlCeProviderFactory.Instance);
        }

        /// <summary>
        /// A handler added through the interface is stored on the base event, so it runs whenever
        /// base code raises ProgressStep. It can be removed through either the interface or the
        /// base event.
        /// </summary>
        event Progress IRalvizoProvider.ProgressStep {
            add {
                base.ProgressStep += value;
            }
            remove {
                base.ProgressStep -= value;
            }
        }

        event ProgressMax IRalvizoProvider.ProgressMaxStep {
            add {
                base.ProgressMaxStep += value;
            }
            remove {
                base.ProgressMaxStep -= value;
            }
        }

        /// <summary>
        /// Open, IsOpen and Close have no state of their own here, so the connection lifetime is
        /// held entirely by the base.
        /// </summary>
        void IRalvizoProvider.Open() {
            base.Open();
        }

        bool IRalvizoProvider.IsOpen() {
            return base.IsOpen();
        }

        void IRalvizoProvider.Close() {
            base.Close();
        }

        void IRalvizoProvider.AddTableColumn(string collName, ItemType col) {
            base.AddTableColumn(collName, col);
        }

        /// <summary>
        /// A value set through the interface is written to the base as given, with no check in this
        /// layer.
        /// </summary>
        int IRalvizoProvider.Port {
            get {
                return (base.Port);
            }
            set {
                base.Port = value;
            }
        }

        /// <summary>
        /// DbName, Password, Name, UserName and UseAlias expose only getters through the interface,
        /// so interface callers cannot change these constructor settings.
        /// </summary>
        string IRalvizoProvider.DbName {
            get {
                return base.DbName;
            }
        }

        string IRalvizoProvider.Password {
            get {
                return base.Password;
            }
        }

        string IRalvizoProvider.Name {
            get {
                return base.Name;
            }
        }

        string IRalvizoProvider.ServerPublicName {
            get {
                return base.ServerPublicName;
            }
            set {
                base.ServerPublicName = value;
            }
        }

        string IRalvizoProvider.ServiceName {
            get {
                return base.ServiceName;
            }
            set {
                base.ServiceName = value;
            }
        }

        string IRalvizoProvider.FolderPath {
            get {
                return base.FolderPath;
            }
            set {
                base.FolderPath = value;
            }
        }

        int IRalvizoProvider.DbMode {
            get {
                return base.DbMode;
            }
            set {
                base.DbMode = value;
            }
        }

        string IRalvizoProvider.UserName {
            get {
                return base.UserName;
            }
        }

        int IRalvizoProvider.SyncPort {
            get {
                return base.SyncPort;
            }
            set {
                base.SyncPort = value;
            }
        }

        bool IRalvizoProvider.CheckFoldersToServer {
            get {
                return base.CheckFoldersToServer;
            }
            set {
                base.CheckFoldersToServer = value;
            }
        }

        bool IRalvizoProvider.Pooling {
            get {
                return base.Pooling;
            }
            set {
                base.Pooling = value;
            }
        }

        bool IRalvizoProvider.UseAlias {
            get {
                return base.UseAlias;
            }
        }

        bool IRalvizoProvider.IntegratedSecurity {
            get {
                return base.IntegratedSecurity;
            }
            set {
                base.IntegratedSecurity = value;
            }
        }

        /// <summary>
        /// The trace calls pass their name arguments to the base unchanged, so the base alone pairs
        /// each TraceBegin with its TraceEnd.
        /// </summary>
        void IRalvizoProvider.TraceStart() {
            base.TraceStart();
        }

        void IRalvizoProvider.TraceBegin(string name) {
            base.TraceBegin(name);
        }

        void IRalvizoProvider.TraceEnd(string name) {
            base.TraceEnd(name);
        }

        void IRalvizoProvider.TraceSaveLog() {
            base.TraceSaveLog();
        }

    }
}
