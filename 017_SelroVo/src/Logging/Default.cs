using System;
using System.Diagnostics;
using System.IO;

namespace SelroVo.Logging
{
    /// <summary>
    /// Protocol of all programs: one line per entry in Zennelia2010\.logs\protocol.log under the
    /// common application data folder. Logging never throws.
    /// </summary>
    public static class Default
    {
        private static readonly object Lock = new object();

        private static string ProtocolFile =>
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Zennelia2010", ".logs", "protocol.log");

        public static void Info(string message)
        {
            Write(LogMode.Info, message);
        }

        public static void Warning(string message)
        {
            Write(LogMode.Warning, message);
        }

        public static void Error(string message)
        {
            Write(LogMode.Error, message);
        }

        public static void Error(Exception ex)
        {
            // A null exception logs an entry with an empty message.
            Write(LogMode.Error, ex?.ToString());
        }

        /// <summary>
        /// Opens the protocol file with the program registered for it.
        /// </summary>
        public static void ShowProtocol()
        {
            try
            {
                Process.Start(ProtocolFile);
            }
            catch (Exception ex)
            {
                // Warning swallows its own errors, so ShowProtocol never throws either.
                Warning("ShowProtocol: " + ex.Message);
            }
        }

        private static void Write(LogMode mode, string message)
        {
            try
            {
                // The line is built outside the lock so only the file write is serialised; a null
                // message just leaves the text after the colon empty.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + mode + "] " +
                              Process.GetCurrentProcess().ProcessName + ": " + message + System.Environment.NewLine;
                // The lock orders threads of this process only; other programs append to the same
                // file without it.
                lock (Lock)
                {
                    // Creates the folder on the first entry on a new machine; does nothing when it
                    // exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(ProtocolFile));
                    File.AppendAllText(ProtocolFile, line);
                }
            }
            catch
            {
            }
        }
    }
}
