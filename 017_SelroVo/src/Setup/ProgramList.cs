namespace SelroVo.Setup
{
	/// <summary>
	/// Program list for the tools of the active release.
	/// </summary>
	public static class ProgramList
	{
		/// <summary>
		/// Writes the program list with the user's language settings for the tools interface; the
		/// catalogue of the release and the file belong to Zennelia's program list.
		/// </summary>
		public static void WriteForToolsIntf()
		{
			Zennelia.Common.ProgramList.WriteForToolsIntf();
		}
	}
}
