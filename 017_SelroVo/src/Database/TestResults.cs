namespace SelroVo.Database
{
	/// <summary>
	/// Result of a connection test, handed to the progress handler of the database view.
	/// </summary>
	public class TestResults
	{
		public TestResults(string resultString, string details, DatabaseInfo database, ConnectionInfo connection)
		{
			ResultString = resultString;
			Details = details;
			Database = database;
			Connection = connection;
		}

		public string ResultString { get; }

		/// <summary>
		/// Error text behind a failed test; null when there is none.
		/// </summary>
		public string Details { get; }
		public DatabaseInfo Database { get; }
		public ConnectionInfo Connection { get; }
	}
}
