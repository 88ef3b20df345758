namespace Zennelia.FileSystem.Compression
{
    public interface IFileCompressor
    {
        /// <summary>
        /// sourcePath is the content to pack; destinationPath is the archive to write.
        /// </summary>
        void CreateArchive(string sourcePath, string destinationPath);
    }
}
