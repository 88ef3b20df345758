/*
 * Holds one server connection entry from the connection list. It keeps the server and port, the
 * credentials with the password in coded form, the database path parts, the provider key and the
 * mode.
 */
namespace JALDERO.DB.Interface
{
	public class FLConnection : IFlConnection
	{
		public string ServerName { get; set; }
		public string PublicName { get; set; }
		public string ServiceName { get; set; }
		public string User { get; set; }
		public string PasswordCoded { get; set; }
		public string Path2Db { get; set; }
		public string DbFileExtension { get; set; }
		public string Provider { get; set; }
		public string ProjectFolderPath { get; set; }
		public int ServerPort { get; set; }
		public int SyncServerPort { get; set; }
		public bool UseAlias { get; set; }
		public bool Pooling { get; set; }
		public bool IntegratedSecurity { get; set; }
		public FLSettings.RALVIZOMode DBMode { get; set; }

		/// <summary>
		/// The public name is the display text. It is null when the entry had no publicName
		/// element.
		/// </summary>
		public override string ToString()
		{
			return PublicName;
		}
	}
}
