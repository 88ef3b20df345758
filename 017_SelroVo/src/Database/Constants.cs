/*
 * Gathers provider names, default ports, file extensions and internal database names for
 * describing database connections, plus a nested result type for database checks. Provider names
 * differ in letter case, such as sqlite and MYSQL, so comparisons must match them as written or
 * ignore case.
 */
namespace SelroVo.Database
{
    public static class Constants
    {
        public const string SQLiteProvider = "sqlite";

        public const int MySqlDefaultPort = 3306;
        public const string MySqlProvider = "MYSQL";

        /// <summary>
        /// MariaDB shares the MySQL default port 3306.
        /// </summary>
        public const int MariaDefaultPort = 3306;
        public const string MariaProvider = "MariaDB";

        public const string MsSqlProvider = "MSSQL";
        public const int MsSqlDefaultPort = 1433;

        public const string SqlceProvider = "SQLCE";
        public const int SqlceDefaultPort = 1443;
        public const string SqlceDbFileExtension = ".CE";

        public const string Sqlce4Provider = "SQLCE4";
        /// <summary>
        /// SQLCE and SQLCE4 share the same default port, 1443.
        /// </summary>
        public const int Sqlce4DefaultPort = 1443;
        /// <summary>
        /// This extension ends in .CE, so a plain suffix test for SqlceDbFileExtension also matches
        /// SQLCE4 files; the two Firebird extensions overlap the same way.
        /// </summary>
        public const string Sqlce4DbFileExtension = ".4.CE";

        public const string FbProvider = "Firebird";
        public const string FbProvider4 = "Firebird4";
        public const string FbMasterUser = "sysdba";
        public const string FbMasterPassword = "masterkey";
        public const int FbDefaultPort = 3050;
        public const string FbDbFileExtension = ".FFD";
        public const string FbDbFile4Extension = ".4.FFD";
        public const string ZenneliaDefaultPathDb = "FBData";
        public const string ZenneliaDefaultAliasName = "FRILODATABASE";

        public const string LocalMachine = "127.0.0.1";
        public const string LocalComputer = "localcomputer";

        internal const string DbInternalNameCrossSections = "FRILOCROSSSECTIONS";
        internal const string DbInternalNameLoadLibDin = "FLLOADLIBDIN";
        internal const string DbInternalNameLoadLibBs = "FLLOADLIBBS";
        internal const string DbInternalNameLoadLibOenorm = "FLLOADLIBOENORM";

        public const string SqliteFileExtension = ".LITE";

        /// <summary>
        /// None is the first member and thus the default value before any check has run.
        /// </summary>
        public enum EDatabaseCheck
        {
            None,
            Ok,
            ProviderCreateFailed,
            CheckUsableFailed,
            FileNotFound,
            DownloadRequired
        }
    }
}
