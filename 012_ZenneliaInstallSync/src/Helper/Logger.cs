using System;
using System.IO;

namespace Zennelia.InstallSync.Helper
{
    /// <summary>
    /// Writes the sync log into the sync folder; the last created instance is the shared one.
    /// </summary>
    public class Logger
    {
        public enum LogType { INFO, WARNING, ERROR }

        /// <summary>
        /// Replaced by every new Logger; GetInstance returns null until the first one is created.
        /// </summary>
        private static Logger _instance;

        private readonly string _logFile;

        private readonly object _lock = new object();

        public Logger(string syncDir)
        {
            _logFile = Path.Combine(syncDir, "Zennelia.InstallSync.log");
            _instance = this;
        }

        public static Logger GetInstance()
        {
            return _instance;
        }

        public void Log(LogType type, string message)
        {
            // Serializes appends from threads that share this instance, so lines do not
            // interleave.
            lock (_lock)
            {
                // Runs on every write, so a log folder removed during a run is created again.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_logFile)));
                File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, type, message, Environment.NewLine));
            }
        }
    }
}
