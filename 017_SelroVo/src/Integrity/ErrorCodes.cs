namespace SelroVo.Integrity
{
    /// <summary>
    /// Why a single file failed validation. A file in use is kept apart from a real CRC mismatch.
    /// </summary>
    public enum InvalidityState
    {
        CrcMismatch,
        FileMissing,
        CouldNotCalculateCrcFileInUse
    }

    /// <summary>
    /// Unknown is the first value, so it is the default of an unset field.
    /// </summary>
    public enum ValidityResult
    {
        Unknown,

        LabelNotFound,
        ZipNotFound,
        HashNotFound,
        /// <summary>
        /// Mismatch
        /// </summary>
        ZipDoesNotMatchHash,
        PatchZipsMissing,
        /// <summary>
        /// ZIP-Datei oder der entpackte Ordner konnten nicht gefunden werden.
        /// </summary>
        ZipFileOrExtractedDirNotFound,
        /// <summary>
        /// CRC-Datei konnte nicht gefunden werden.
        /// </summary>
        CrcFileNotFound,
        Valid,
        Invalid,
        /// <summary>
        /// Some files might have CRCs others don't, which file might be still in use.
        /// </summary>
        CouldNotCalucateCrcForSomeFiles,
    }
}
