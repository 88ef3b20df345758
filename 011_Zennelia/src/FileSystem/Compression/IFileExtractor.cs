namespace Zennelia.FileSystem.Compression
{
    public interface IFileExtractor
    {
        /// <summary>
        /// sourcePath is the archive; destinationPath is the target to extract into.
        /// </summary>
        void ExtractArchive(string sourcePath, string destinationPath);
    }
}
