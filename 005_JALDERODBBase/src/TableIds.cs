/*
 * Column names shared by tables: Id is the integer row id and Gid the GUID key.
 */
namespace JALDERO.DB.Base
{
	public class TableIds
	{
		public static string Id = @"Id";
		public static string Guid = @"Gid";
	}
}
