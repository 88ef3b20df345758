/*
 * Wraps the "Control" table, whose columns come from an embedded XSD schema and whose primary key
 * is the Gid column. GetDBVersion reads the database version from the row named "DB". GiveRow
 * looks up a control row by its Name column and inserts a new one only when none exists.
 */
using System;
using System.Data;
using System.Globalization;

namespace JALDERO.DB.Base
{
	public class FLControl : FlTable
	{
		public FLControl(FlDatabase db) : base(db, @"Control",null)
		{
			this.InitBySchema("JALDERO.DB.Base.ControlSchema.xsd", TableIds.Guid);
		}

		public int GetDBVersion()
		{
			// Returns -1 when there is no row named "DB".
			var version = -1;
			// Die Datenbankversion tritt immer mit der Controlzeile Name='DB' in Erscheinung
			var dr = FindRowToKey("Name", "DB", "*");
			if (dr != null)
			{
				version = Convert.ToInt32(dr["Version"], CultureInfo.InvariantCulture);
			}
			return version;
		}

		public DataRow GiveRow(string name, string group, string desc, int version)
		{
			// The lookup uses the Name column rather than the Gid key, so a name maps to at most
			// one control row in use.
			var dr = FindRowToKey("Name", name, "*");
			if (dr == null)
			{
				dr = NewRow();
				dr[TableIds.Guid] = Guid.NewGuid();
				dr["Version"] = version;
				dr["Owner"] = Environment.UserName;
				dr["CreateTime"] = DateTime.Now;
				dr["ChangeTime"] = DateTime.Now;
				dr["Name"] = name;
				dr["TableGroup"] = group;
				dr["Description"] = desc;
				// AddRow passes the new Gid as the row id.
				AddRow(ref dr);
			}
			return dr;
		}
	}
}
