/*
 * Reports unpack progress with a count and the current file name; Percent stores the filecount
 * argument unchanged.
 */
using System;

namespace SelroVo
{
    /// <summary>
    ///     Unpack progress event args class
    /// </summary>
    public class UnpackProgressEventargs : EventArgs
    {
        public UnpackProgressEventargs(int filecount, string filename)
        {
            Percent = filecount;
            FileName = filename;
        }

        public int Percent { get; }

        public string FileName { get; }
    }
}
