namespace Zennelia.Licensing
{
    using Zennelia.Licensing.Licence.Data;
    using Zennelia.Licensing.ServiceReference;

    /// <summary>
    /// Data container for the licence verification process.
    /// </summary>
    internal class LicenceVerifierData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceVerifierData"/> class.
        /// </summary>
        internal LicenceVerifierData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceVerifierData"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="licenceData">The licence data.</param>
        internal LicenceVerifierData(LicenceVerifierResult result, ILicenceData licenceData)
        {
            // DeviceFound stays false with this constructor.
            Result = result;
            LicenceData = licenceData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceVerifierData"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="licenceData">The licence data.</param>
        /// <param name="deviceFound">if set to <c>true</c> [device found].</param>
        internal LicenceVerifierData(LicenceVerifierResult result, ILicenceData licenceData, bool deviceFound)
        {
            Result = result;
            LicenceData = licenceData;
            // No constructor sets Details. It stays null until it is assigned.
            DeviceFound = deviceFound;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [device found].
        /// </summary>
        /// <value>
        /// <c>true</c> if [device found]; otherwise, <c>false</c>.
        /// </value>
        internal bool DeviceFound { get; set; }

        /// <summary>
        /// Gets or sets the licence data.
        /// </summary>
        /// <value>
        /// The licence data.
        /// </value>
        internal ILicenceData LicenceData { get; set; }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        internal ServiceReference.Result Details { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        internal LicenceVerifierResult Result { get; set; }
    }
}
