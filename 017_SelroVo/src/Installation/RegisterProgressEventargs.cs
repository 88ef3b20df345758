using System;

namespace SelroVo.Installation
{
    public class RegisterProgressEventargs : EventArgs
    {
        public RegisterProgressEventargs(int percent, string fileName)
        {
            Percent = percent;
            FileName = fileName;
        }

        /// <summary>
        /// Counted when each file starts: the 1st of 4 gives 25.
        /// </summary>
        public int Percent { get; }

        public string FileName { get; }
    }
}
