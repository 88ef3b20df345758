namespace Zennelia.Licensing
{
    /// <summary>
    /// Overall result of a licence check for the caller.
    /// </summary>
    public enum CheckResult
    {
        None,
        Granted,
        Denied,
        GrantedTemporarily
    }

    /// <summary>
    /// State of a check per program key; a missing entry reads as None.
    /// </summary>
    internal enum CheckStatus
    {
        None,
        Pending,
        Completed
    }

    internal enum FeatureLicenseResult
    {
        Granted,
        Denied,
        Demo
    }
}
