using System;
using SelroVo.Enums;

namespace SelroVo
{
    /// <summary>
    ///     Eventargs for checking release.
    /// </summary>
    public class ReleaseCheckCompletedEventargs : EventArgs
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="releaseStatus"></param>
        /// <param name="message"></param>
        public ReleaseCheckCompletedEventargs(ReleaseCheckStatus releaseStatus, string message)
        {
            // Both values are assigned only here and are read-only afterwards; the message is kept
            // exactly as passed.
            ReleaseStatus = releaseStatus;
            Message = message;
        }

        public string Message { get; }

        public ReleaseCheckStatus ReleaseStatus { get; }
    }
}
