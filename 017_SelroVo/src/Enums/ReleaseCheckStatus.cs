namespace SelroVo.Enums
{
    public enum ReleaseCheckStatus
    {
        Ok,       //alles gut, gleicher Stand
        Error,    //aktueller Update-Server nicht zu erreichen
        /// <summary>
        /// Set when the server holds a newer state than the local one.
        /// </summary>
        UpdateAvailable
    }
}
