namespace Zennelia.Common
{
    public static class Facilities
    {
        /// <summary>
        /// Removes one trailing backslash, so "C:\" becomes "C:".
        /// </summary>
        public static string RemoveBackslash(string path)
        {
            if (path != null && path.EndsWith("\\"))
            {
                return path.Substring(0, path.Length - 1);
            }
            return path;
        }
    }
}
