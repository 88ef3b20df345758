namespace SelroVo.Enums
{
    /// <summary>
    /// Values of the InternetCheckStatus setting: 0 no checks, 2 also release and FSO checks
    /// (1 checks patches only).
    /// </summary>
    public enum InternetStatus
    {
        Offline = 0,
        CriticalOnly = 2
    }
}
