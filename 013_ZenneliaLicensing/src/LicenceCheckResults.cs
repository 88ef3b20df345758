namespace Zennelia.Licensing
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains the results of a (mass) licence check.
    /// </summary>
    public class LicenceCheckResults
    {
        /// <summary>
        /// Contains the results of the licence check.
        /// </summary>
        /// <remarks>
        /// Results.Key = LicenceKey, Value = Granted (true) or Denied (false).
        /// </remarks>
        public Dictionary<int, bool> Results { get; } = new Dictionary<int, bool>();

        /// <summary>
        /// Gets or sets the msg that should be displayed to the user.
        /// </summary>
        public string Message { get; set; }
    }
}
