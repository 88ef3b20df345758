/*
 * Decides whether a folder can serve as a local source, based on whether a marker file is present
 * in it, and whether local download is switched on.
 */
using System.IO;
using SelroVo.Registry;
namespace SelroVo
{
	public static class LocalServer
	{
		public static bool IsAllowed(string folder, bool withMessage = true)
		{
			if (string.IsNullOrEmpty(folder))
			{
				return false;
			}
			if (!Directory.Exists(folder))
			{
				return false;
			}
			string[] files = Directory.GetFiles(folder, "ZenneliaSync.Controlled.txt");
			return files.Length != 0;
		}
		public static bool IsEnabled()
		{
			// Local download counts as enabled only when the stored value converts to exactly 1.
			return System.Convert.ToInt32(Functions.GetZenneliaCuManagement("DownloadLocalEnabled")) == 1;
		}
	}
}
