/*
 * Declares the handler signature for license-check completion and the statuses a license check or
 * installation can end in.
 */
namespace SelroVo
{
    /// <summary>
    /// Follows the standard sender plus event-arguments pattern.
    /// </summary>
    public delegate void LicenseCheckCompletedEventHandler(object sender, LicenseCheckCompletedEventargs e);

    public enum LicenceStatus
    {
        OK,
        InvalidCustomerNumber,
        NewLicenseIsOlder,
        OldLicenseWasUpdated,
        OldLicenseWasActivated,
        UnknownSourceFile,
        CopyFailed,
        LicenceOnWebNotFound,
        LicenseDamaged,
        SystemLicenseNotFound,
        Unlocked,
        ErrorReadingSystemLicence,
        ErrorReadingNewLicence,
        SameLicenceInstalled
    }
}
