/*
 * Pairs a database's name, alias and internal lookup name with its primary and alternate
 * connections.
 */
namespace JALDERO.DB.Interface
{
	internal class FLDatabase : IFlDatabase
	{
		public string Name { get; set; }
		public string AliasName { get; set; }
		public string PublicName { get; set; }
		public string InternalName { get; set; }
		public IFlConnection Connection { get; set; }
		public IFlConnection AlternateConnection { get; set; }
	}
}
