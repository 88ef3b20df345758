namespace Zennelia.Security
{
    /// <summary>
    /// How the customer's licences are checked (stored in the licence file).
    /// </summary>
    public enum NewLicenseMethod
    {
        Version114,
        Version10,
        LocalNetwork,
        OnlineLicense,
        OfflineLicense
    }
}
