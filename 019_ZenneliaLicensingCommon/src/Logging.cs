using System;
using System.IO;
using NLog;
using NLog.Config;

namespace Zennelia.Licensing.Common
{
    /// <summary>
    /// Log of the licensing, configured by Zennelia.Licensing.Common.NLog.config next to the program;
    /// without that file nothing is logged.
    /// </summary>
    public static class Logging
    {
        private const string ConfigFileName = "Zennelia.Licensing.Common.NLog.config";

        /// <summary>
        /// Built once, on first use of Logging, so the configuration file is looked up only then.
        /// </summary>
        private static readonly Logger Logger = CreateLogger();

        public static void Log(LogType type, string message)
        {
            Logger.Log(ToLevel(type), message);
        }

        private static Logger CreateLogger()
        {
            // A factory of its own keeps this configuration apart from NLog's LogManager and the
            // host program's logging.
            var factory = new LogFactory();
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
            factory.Configuration = File.Exists(configFile) ? new XmlLoggingConfiguration(configFile) : new LoggingConfiguration();
            return factory.GetLogger("Zennelia.Licensing");
        }

        private static LogLevel ToLevel(LogType type)
        {
            switch (type)
            {
                case LogType.Debug:
                    return LogLevel.Debug;
                case LogType.Info:
                    return LogLevel.Info;
                case LogType.Error:
                    return LogLevel.Error;
                // Warning, Important and any undefined value log as Warn.
                default:
                    return LogLevel.Warn;
            }
        }
    }
}
