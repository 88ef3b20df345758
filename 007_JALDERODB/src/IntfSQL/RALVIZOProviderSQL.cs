/*
 * Provides the shared SQL-side behaviour that the provider classes build on: culture-specific date
 * formatters, quote-doubling for values placed inside SQL string literals, and existence checks
 * that look tables and columns up in information_schema. Each query method opens its own
 * connection from NewConnection, runs one command and disposes the connection when it leaves the
 * using block. Any failure is rethrown as FLInterfaceException, carrying the command text where
 * the method has it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using JALDERO.DB.IntfSQLBase;
using JALDERO.DB.Interface;

namespace JALDERO.DB.IntfSQL
{
    public class RALVIZOProviderSQL : RALVIZOProviderSQLBase
    {
        protected DateTimeFormatInfo MDateFormatterD;
        /// <summary>
        /// The false argument turns off user overrides, so the formats come from the culture's
        /// defaults and not from the machine's regional settings.
        /// </summary>
        protected CultureInfo MCultureDE = new CultureInfo("de-DE", false);


        /// <summary>
        /// A newly created CultureInfo is writable, which lets the constructor change this
        /// formatter's patterns.
        /// </summary>
        protected DateTimeFormatInfo MDateFormatterE = new CultureInfo("en-GB", false).DateTimeFormat;

        public RALVIZOProviderSQL(string prov, string dbName, string server, string username, string pw,
            bool useAlias) : base(prov, dbName, server, username, pw, useAlias)
        {
            MDateFormatterD = MCultureDE.DateTimeFormat;

            // Replaces the en-GB day-first short date with a year-month-day order, and the short
            // time with hyphen-separated hours, minutes and seconds.
            MDateFormatterE.ShortDatePattern = "yyyy-MM-dd"; ;
            MDateFormatterE.DateSeparator = "/";

            MDateFormatterE.ShortTimePattern = "HH-mm-ss";
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside '...' in SQL text; for example
        /// O'Brien becomes O''Brien. A null value yields null, which string concatenation turns
        /// into an empty string.
        /// </summary>
        protected static string EscapeLiteral(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// check whether a column exists in a table
        /// </summary>
        public override bool ColumnExists(string tableName, string columnName)
        {
            // The column exists exactly when GetTableRow returns a row for this information_schema
            // lookup.
            var sqlCmd = "SELECT * FROM information_schema.COLUMNS WHERE TABLE_NAME ='" + EscapeLiteral(tableName) + "' AND COLUMN_NAME = '" + EscapeLiteral(columnName) + "'";
            return GetTableRow(sqlCmd) != null;
        }

        // Currently SQL Server only!!
        public override bool TableExist(string name)
        {
            // A null name and a blank name get different messages; both are rejected before any
            // connection is opened.
            if (name == null)
                throw new FLInterfaceException("Database name may not be NULL");

            if (string.IsNullOrWhiteSpace(name))
                throw new FLInterfaceException("Invalid table name '" + name + "'");

            var returnVal = false;

            using (var conn = NewConnection())
            {
                string r = "'" + EscapeLiteral(name) + "'";
                var cmd = "SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = " + r; ;
                try
                {
                    conn.Open();
                    using (var oCmd = conn.CreateCommand())
                    {
                        oCmd.CommandType = CommandType.Text;
                        oCmd.CommandText = cmd;
                        // ExecuteScalar returns null when the query yields no rows, so any
                        // non-null result means a table with that name was found.
                        returnVal =  oCmd.ExecuteScalar() != null;
                    }
                }
                catch (Exception ex)
                {
                    // The wrapped message holds the command text, the connection state at the
                    // moment of failure and the full text of the inner exception.
                    throw new FLInterfaceException("Exception executing '" + cmd + "'" +
                                                     Environment.NewLine + "The connection's current state is " +
                                                     conn.State + Environment.NewLine + ex);
                }
            }
            return returnVal;
        }

        public object ExecuteScalar(string cmdStr)
        {
            object returnVal;
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var c = NewCommand(cmdStr, conn);
                    Trace("executeScalar <" + cmdStr + ">");
                    returnVal = c.ExecuteScalar();
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
            return returnVal;
        }

        public string ServerVersion { get { return null; } }
    }
}
