using System;
using System.IO;

namespace Zennelia.Common
{
    public static class ExceptionMerge
    {
        /// <summary>
        /// True for errors of the file system: IO errors and denied access.
        /// </summary>
        public static bool IsIoException(Exception exception)
        {
            return exception is IOException || exception is UnauthorizedAccessException;
        }
    }
}
