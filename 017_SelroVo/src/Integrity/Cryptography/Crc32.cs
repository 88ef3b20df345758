using System;
using System.IO;

namespace SelroVo.Integrity.Cryptography
{
    /// <summary>
    /// CRC-32 as zip files use it (polynomial 0xEDB88320), written as 8 upper-case hex digits.
    /// </summary>
    public static class Crc32
    {
        /// <summary>
        /// Built once, when the class is first used.
        /// </summary>
        private static readonly uint[] Table = CreateTable();

        /// <summary>
        /// False when the file is missing or cannot be read, e.g. because it is in use.
        /// </summary>
        public static bool TryGetCrc32ForFile(string file, out string crc)
        {
            crc = null;
            try
            {
                // FileShare.Read lets other readers share the file. A file that another process
                // has open for writing fails here and yields false.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    crc = ToHex(Compute(stream));
                    return true;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        internal static uint Compute(Stream stream)
        {
            // The register starts with all bits set and is inverted at the end, so an empty stream
            // gives "00000000".
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[81920];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    crc = Table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                }
            }

            return ~crc;
        }

        internal static string ToHex(uint crc)
        {
            // "X8" pads to eight digits: 0x1F becomes "0000001F".
            return crc.ToString("X8");
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            return table;
        }
    }
}
