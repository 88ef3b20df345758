/*
 * Verification outcomes grouped by numeric range: general status from 0, base licences 10, dongle
 * events 100, server 200, workplaces 1000, versions 2000.
 */
namespace Zennelia.Licensing
{
    public enum LicenceVerifierResult
    {
        Available,
        NotAvailable,
        AvailableTemporarily,
        Blocked,

        NoBaseLicenceLeft = 10,

        DongleRemoved = 100,
        DongleInserted,

        ServerNotReachable = 200,

        WorkplaceCountExceeded = 1000,

        Version10 = 2000,
        Version114 = 2001
    }
}
