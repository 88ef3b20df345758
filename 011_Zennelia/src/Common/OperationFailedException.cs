using System;

namespace Zennelia.Common
{
    /// <summary>
    /// LicenseChecker passes the Message of this exception on as its licence message.
    /// </summary>
    public class OperationFailedException : Exception
    {
        public OperationFailedException(string message) : base(message)
        {
        }
    }
}
