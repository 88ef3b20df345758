namespace Zennelia.Licensing
{
    using System;

    /// <summary>
    /// Args when a result is returned
    /// </summary>
    public class LicenceVerifierArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceVerifierArgs" /> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="licenseKey">The license key.</param>
        /// <param name="licenceType">Type of the licence.</param>
        /// <param name="message">The message.</param>
        public LicenceVerifierArgs(LicenceVerifierResult result, int licenseKey, LicenceType licenceType, String message)
        {
            // DongleInserted is recorded separately because it maps to CheckResult.None in
            // VerifierResult.
            VerifierResult = ToCheckResult(result);
            DongleInserted = (result == LicenceVerifierResult.DongleInserted);
            LicenseKey = licenseKey;
            Message = message;
            LicenceType = licenceType;
            // This overload always marks the licence as non-demo.
            IsDemo = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceVerifierArgs" /> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="licenseKey">The license key.</param>
        /// <param name="licenceType">Type of the licence.</param>
        /// <param name="isDemo">if set to <c>true</c> [is demo].</param>
        /// <param name="message">The message.</param>
        public LicenceVerifierArgs(LicenceVerifierResult result, int licenseKey, LicenceType licenceType, bool isDemo, String message)
        {
            VerifierResult = ToCheckResult(result);
            DongleInserted = (result == LicenceVerifierResult.DongleInserted);
            LicenseKey = licenseKey;
            Message = message;
            LicenceType = licenceType;
            IsDemo = isDemo;
        }

        /// <summary>
        /// Gets a value signaling whether the licence is granted, denied or unknown.
        /// </summary>
        /// <value>
        /// The overall check result.
        /// </value>
        public CheckResult VerifierResult { get; }

        /// <summary>
        /// Gets a value indicating whether [dongle inserted].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dongle inserted]; otherwise, <c>false</c>.
        /// </value>
        public bool DongleInserted { get; }

        /// <summary>
        /// Gets the type of the licence, which was checked
        /// </summary>
        /// <value>
        /// The type of the licence.
        /// </value>
        public LicenceType LicenceType { get; }

        /// <summary>
        /// Gets the message, any errorhandling could provide (typically logging).
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public String Message { get; }

        /// <summary>
        /// Gets the license key.
        /// </summary>
        public int LicenseKey { get; }

        /// <summary>
        /// Gets a value indicating whether [this instance is a demo license].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is demo]; otherwise, <c>false</c>.
        /// </value>
        public bool IsDemo { get; }

        /// <summary>
        /// Map the detailed Verifer result to an overall result for the caller.
        /// </summary>
        /// <param name="verifierResult">The verifier result.</param>
        /// <returns>CheckResult for caller</returns>
        private static CheckResult ToCheckResult(LicenceVerifierResult verifierResult)
        {
            switch (verifierResult)
            {
                case LicenceVerifierResult.Available:
                    return CheckResult.Granted;

                case LicenceVerifierResult.NotAvailable:
                case LicenceVerifierResult.Blocked:
                case LicenceVerifierResult.NoBaseLicenceLeft:
                case LicenceVerifierResult.WorkplaceCountExceeded:
                    return CheckResult.Denied;

                // A server that cannot be reached yields a temporary grant, not a denial, so an
                // offline client can keep working.
                case LicenceVerifierResult.AvailableTemporarily:
                case LicenceVerifierResult.ServerNotReachable:
                    return CheckResult.GrantedTemporarily;

                // Any value not listed above, including DongleInserted and any value added later,
                // maps to None.
                default:
                    return CheckResult.None;
            }
        }
    }
}
