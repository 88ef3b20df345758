namespace SelroVo.Enums
{
    /// <summary>
    /// Status written to the Management values while an update check runs.
    /// </summary>
    public enum CheckStatus
    {
        Runnung = -1
    }
}
