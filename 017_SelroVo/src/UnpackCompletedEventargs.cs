/*
 * Carries the outcome of unpacking a zip file: whether it succeeded, a message, the target folder
 * and the zip file's path, all fixed at construction.
 */
using System;

namespace SelroVo
{
    /// <summary>
    ///     Unpacking completed eventargs class
    /// </summary>
    public class UnpackCompletedEventargs : EventArgs
    {
        public readonly string Folder;
        public readonly string Message;
        public readonly bool Successful;
        public readonly string ZipFile;

        public UnpackCompletedEventargs(bool successful, string message, string folder, string zipFile)
        {
            Successful = successful;
            Message = message;
            Folder = folder;
            ZipFile = zipFile;
        }
    }
}
