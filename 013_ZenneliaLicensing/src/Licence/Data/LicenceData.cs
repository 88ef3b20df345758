namespace Zennelia.Licensing.Licence.Data
{
    /// <summary>
    /// What a licence method found.
    /// </summary>
    internal interface ILicenceData
    {
    }

    /// <summary>
    /// Reason a web multi-licence check gave its result. The parameterless constructor leaves
    /// NoDetails, the first value.
    /// </summary>
    internal enum Detail
    {
        NoDetails,
        SeverNotFound,
        Error
    }

    internal class LicenceDataMessage : ILicenceData
    {
        internal LicenceDataMessage(string message)
        {
            Message = message;
        }

        internal string Message { get; }
    }

    internal class LicenceDataWebMultiLicence : ILicenceData
    {
        /// <summary>
        /// Detail stays NoDetails and Message stays null.
        /// </summary>
        internal LicenceDataWebMultiLicence()
        {
        }

        internal LicenceDataWebMultiLicence(Detail detail, string message)
        {
            Detail = detail;
            Message = message;
        }

        internal Detail Detail { get; }
        internal string Message { get; }
    }

    internal class LicenceDataDongleLicence : ILicenceData
    {
        /// <summary>
        /// Identifier stays null and Drive stays '\0'.
        /// </summary>
        internal LicenceDataDongleLicence()
        {
        }

        internal LicenceDataDongleLicence(string identifier, char drive)
        {
            Identifier = identifier;
            Drive = drive;
        }

        internal string Identifier { get; }

        /// <summary>
        /// Drive letter of the dongle, e.g. 'E'.
        /// </summary>
        internal char Drive { get; }
    }

    internal class LicenceDataSingleLicence : ILicenceData
    {
        /// <summary>
        /// HashIdentifier stays null.
        /// </summary>
        internal LicenceDataSingleLicence()
        {
        }

        internal LicenceDataSingleLicence(string hashIdentifier)
        {
            HashIdentifier = hashIdentifier;
        }

        internal string HashIdentifier { get; }
    }

    /// <summary>
    /// Has no members; callers can only tell its type.
    /// </summary>
    internal class LicenceDataLocalNetworkLicence : ILicenceData
    {
    }
}
