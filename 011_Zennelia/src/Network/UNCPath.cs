using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zennelia.Network
{
    public static class UNCPath
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>
        /// Turns a path on a mapped network drive into its UNC form ("Z:\a" to "\\server\share\a").
        /// Any other path comes back unchanged.
        /// </summary>
        public static string GetFromPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
            {
                return path;
            }

            try
            {
                var remoteName = new StringBuilder(1024);
                int length = remoteName.Capacity;
                if (WNetGetConnection(path.Substring(0, 2), remoteName, ref length) == 0)
                {
                    return remoteName.ToString().TrimEnd('\\') + path.Substring(2);
                }
            }
            catch (DllNotFoundException)
            {
                // No Windows networking here: no mapped drives.
            }
            catch (EntryPointNotFoundException)
            {
            }

            return path;
        }
    }
}
