/*
 * Licence kinds numbered 0 to 6, with Unlock and Activation fixed at 100 and 101.
 */
namespace Zennelia.Licensing
{
    public enum LicenceType
    {
        None,
        Registration,
        SingleLicence,
        Dongle,
        WebMultiLicence,
        LocalNetwork,
        Local,
        Unlock = 100,
        Activation = 101
    }
}
