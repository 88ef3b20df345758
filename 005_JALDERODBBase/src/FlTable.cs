/*
 * Holds an in-memory DataTable that defines a database table's columns and key, and sends every
 * read and write to the database's provider. The columns come from InitBySchema, InitByContent,
 * InitByTable or AddColumn. CheckExist has the provider create or verify the table once per
 * instance, and it also makes sure the Control table exists. GetList, FindRowToId, FindRowToKey,
 * UpdateRow and AddRow run CheckExist first. Remove, RemoveRow, SearchList and NumberOfRows do
 * not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using JALDERO.DB.Interface;
using NLog;

namespace JALDERO.DB.Base
{
	public class FlTable
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Column layout; InitByContent and InitByTable can replace it with a different table
		/// object.
		/// </summary>
		protected DataTable MTable;
		protected string MPrimaryKey;
		/// <summary>
		/// Becomes true only after the provider check has succeeded.
		/// </summary>
		protected bool MChecked;
		protected int MVersion;
		protected FlDatabase MDb;
		protected string MIndexColumn;
		protected List<string> MConstraints;
		/// <summary>
		/// When true, InitBySchema appends the Id column, and the flag is also passed to
		/// CheckTableExist.
		/// </summary>
		protected bool MAutoId = true;

		public FlTable(FlDatabase db, string name, string indexColumn)
		{
			MDb = db;
			MTable = new DataTable {Locale = CultureInfo.InvariantCulture};
			MConstraints = new List<string>();
			MChecked = false;
			MTable.TableName = name;
			MIndexColumn = indexColumn;
		}

		/// <summary>
		/// Same as the other constructor but also records a version; the other one leaves MVersion
		/// at 0.
		/// </summary>
		public FlTable(FlDatabase db, string name, int version, string indexColumn)
		{
			MDb = db;
			MTable = new DataTable {Locale = CultureInfo.InvariantCulture};
			MConstraints = new List<string>();
			MChecked = false;
			MTable.TableName = name;
			MVersion = version;
			MIndexColumn = indexColumn;
		}

		public void AddConstraint(string s)
		{
			MConstraints.Add(s);
		}

		public DataTable Table => MTable;

		public void InitByContent(string key)
		{
			MPrimaryKey = key;
			// Wenn Tabelle nicht explizit gesetzt wurde Dummytabelle
			if (MTable.Columns.Count == 0)
			{
				var name = MTable.TableName;
				// Takes the column layout from the provider's result and clears its rows so only
				// the columns remain. It then restores the name so later SQL still targets this
				// table.
				MTable = MDb.Provider.GetFirstTableRow(MTable.TableName);
				MTable.Clear();
				MTable.TableName = name;
			}
			// The key must name an existing column; otherwise the method throws.
			if (MTable.Columns[key] == null)
			{
				throw new FLInterfaceException("Ungültige Tabellenspalte");
			}
		}

		public void InitByTable(DataTable t, string key, string indexColumn)
		{
			MPrimaryKey = key;
			// Wenn Tabelle nicht explizit gesetzt wurde Dummytabelle
			if (MTable.Columns.Count == 0)
			{
				// t is taken only when no columns are defined yet; otherwise the existing MTable
				// is kept.
				MTable = t;
				CheckExist();
			}
			if (MTable.Columns[key] == null)
			{
				throw new FLInterfaceException("Ungültige Tabellenspalte");
			}
			// Vorhandene Records
			foreach (DataRow dr in MTable.Rows)
			{
				var row = dr;
				AddRow(ref row);
			}
		}

		public string Name()
		{
			return MTable.TableName;
		}

		public void InitBySchema(string schema, string key)
		{
			MPrimaryKey = key;
			MTable.CaseSensitive = true;
			// The schema resource is looked up in the assembly of the method that called
			// InitBySchema.
			var asm = Assembly.GetCallingAssembly();
			try
			{
				var sm = asm.GetManifestResourceStream(schema);
				// If the resource is missing, the table stays without columns. Exceptions are only
				// traced, not rethrown.
				if (sm != null)
				{
					MTable.ReadXmlSchema(sm);
					// eine Id anhängen
					if (MAutoId)
					{
						// The Id column is auto-increment and unique. FindRowToId and UpdateRow
						// address rows by this column.
						MTable.Columns.Add("Id", typeof(int));
						MTable.Columns[@"Id"].AutoIncrement = true;
						MTable.Columns[@"Id"].Unique = true;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Trace(@"InitBySchema <" + e + ">");
			}
		}

		public void AddColumn(string id, Type t)
		{
			MTable.Columns.Add(id, t);
		}

		public bool Exists()
		{
			return MDb.Provider.TableExist(MTable);
		}

		public DataTable SearchList(string colName, string substr)
		{
			// A null or unknown column name throws before any query runs.
			var column = colName == null ? null : MTable.Columns[colName];
			if (column == null)
			{
				throw new FLInterfaceException("Ungültige Tabellenspalte");
			}
			// substr is used as the LIKE pattern, so callers add their own wildcards. Single
			// quotes are doubled, for example O'B% becomes 'O''B%'. A null substr gives ''.
			return MDb.Provider.GetTableListSelect(@"SELECT * FROM " + MTable.TableName + @" WHERE " + column.ColumnName + @" LIKE '" + substr?.Replace("'", "''") + @"'");
		}

		public void CheckExist()
		{
			// Reading MDb.Provider here may itself trigger the provider's first-access check.
			if (MChecked || MDb.Provider == null)
				return;

			try
			{
				MDb.Provider.CheckTableExist(MTable, MAutoId, MIndexColumn, MConstraints);
				// The name comparison ignores case, so only the Control table skips this step.
				if (string.Compare(MTable.TableName, @"control", StringComparison.OrdinalIgnoreCase) != 0)
					MDb.Control.CheckExist();
				MChecked = true;
			}
			catch (Exception e)
			{
				// MChecked stays false after a failure, so the next call checks again.
				throw new FLInterfaceException("Error accessing database", e);
			}
		}

		public DataTable GetList()
		{
			CheckExist();
			return MDb.Provider.GetTableListSelect(@"SELECT * FROM " + MTable.TableName);
		}

		public DataTable GetList(string sel)
		{
			CheckExist();
			return MDb.Provider.GetTableListSelect(sel);
		}

		public DataTable GetList(string sel, string constraint)
		{
			CheckExist();
			return MDb.Provider.GetTableListSelect(MTable.TableName, sel, constraint);
		}

		public DataRow FindRowToPrimaryKey(string gid, string cols)
		{
			// Searches the column set as primary key by an Init method.
			return FindRowToKey(MPrimaryKey, gid, cols);
		}

		public DataRow FindRowToId(int id)
		{
			CheckExist();
			try
			{
				// Uses the literal "Id" column that InitBySchema adds.
				return MDb.Provider.FindTableRowToId(MTable.TableName, id, @"Id");
			}
			catch (Exception e)
			{
				throw new FLInterfaceException(e.Message, e);
			}
		}

		public DataRow FindRowToKey(string primKey, string val, string cols)
		{
			CheckExist();
			return MDb.Provider.FindTableRowToId(MTable.TableName, val, primKey, cols);
		}

		public void Remove()
		{
			MDb.Provider.RemoveTable(MTable.TableName);
		}

		public void UpdateRow(DataRow row)
		{
			CheckExist();
			MDb.Provider.UpdateTableRow(MTable, row, @"Id");
		}

		public void RemoveRow(DataRow row)
		{
			MDb.Provider.RemoveTableRow(row, MTable, MPrimaryKey);
		}

		public void AddRow(ref DataRow row)
		{
			CheckExist();
			// The row's key value, as text, is the id the provider stores. The row is passed by
			// ref, so the provider may hand back a different row object.
			var id = row[MPrimaryKey].ToString();
			MDb.Provider.AddTableRow(ref row, MTable, MPrimaryKey, id);
		}

		public virtual DataRow NewRow()
		{
			return MTable.NewRow();
		}

		public void CopyRow(DataRow fromRow, DataRow toRow)
		{
			// Copies every column of MTable by name, so both rows need those columns.
			foreach (DataColumn dc in MTable.Columns)
			{
				toRow[dc.ColumnName] = fromRow[dc.ColumnName];
			}
		}

		public int NumberOfRows()
		{
			// The provider's scalar result is converted with the current culture.
			return Convert.ToInt32(MDb.Provider.ExecuteScalar(@"SELECT COUNT(*) FROM " + Name()));
		}
	}
}
