/*
 * Gives static access to database connection settings. Most values come from
 * Registry.GetServerValue with a built-in default, and the Connections file path can be overridden
 * by an ini file named on the command line. String values become text through ToString or by
 * appending "". Numeric ones are parsed with the invariant culture, so a non-numeric registry
 * value throws a FormatException. The ini check runs once per process and caches its result in two
 * static fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace JALDERO.DB.Interface
{
    public class FLSettings
    {
        public enum RALVIZOMode
        {
            Undefined = -1,
            NoDB = 0,
            Both = 1,
            DBOnly = 2
        }

        /// <summary>
        /// Set once CheckIniFile has run; later calls reuse _mConnectionspath without rereading the
        /// arguments or the file.
        /// </summary>
        private static bool _mIniChecked;
        private static string _mConnectionspath = "";
        private enum ArgType
        {
            Undefined,
            IniFile
        }

        public static string Server()
        {
            return GetServerString("Name", "localhost");
        }

        public static string ServiceName()
        {
            return GetServerString("ServiceName", "SQLExpress");
        }

        public static string DBUser()
        {
            return GetServerString("User", "sysdba");
        }

        public static int Port
        {
            get
            {
                return Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("DBServerPort", "3050"), CultureInfo.InvariantCulture);
            }
        }

        private static object PasswordIntern
        {
            get { return Zennelia.Common.Registry.GetServerValue("password", ""); }
        }

        /// <summary>
        /// A stored encrypted password is decrypted; if decryption throws, the message goes to the
        /// console and an empty string is returned. Only when no encrypted value is stored does it
        /// fall back to the PLZ entry and its default.
        /// </summary>
        public static string DBPassword()
        {
            var enc = new Zennelia.Security.Encrypter();
            var pw = PasswordIntern;
            string pass = "";
            if (!string.IsNullOrEmpty(pw.ToString()))
            {
                try
                {
                    pass = enc.Decrypt(pw.ToString());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                return pass;
            }
            else
            {
                pw = Zennelia.Common.Registry.GetServerValue("PLZ", "masterkey"); // for backwards compatibility
                return pw.ToString();
            }
        }

        public static int Debug()
        {
            return Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("Debug", "0") ?? "0", CultureInfo.InvariantCulture);
        }

        public static string Provider()
        {
            return GetServerString("Provider", "Firebird").ToLowerInvariant();
        }

        /// <summary>
        /// Drops one trailing backslash, so C:\data\ becomes C:\data and C:\data\\ becomes
        /// C:\data\. An empty string is returned unchanged.
        /// </summary>
        protected static string CheckValid(string p)
        {
            int i = p.Length;
            if (i > 0 && p[i - 1] == '\\')
            {
                var sb = new StringBuilder(p);
                sb.Remove(i - 1, 1);
                p = sb.ToString();
            }
            return p;
        }

        public static bool Broadcast()
        {
            // Any value above 0 turns broadcast on; the default "1" means on.
            return Convert.ToInt32(GetServerString("Broadcast", "1"), CultureInfo.InvariantCulture) > 0;
        }

        public static string DataPath()
        {
            return Zennelia.Environment.DataPath;
        }

        public static string ProjectDbPath()
        {
            // Appending "" yields a string from the returned object, with null becoming empty. The
            // same UseAlias entry chooses between alias and path keys here and in the two
            // cross-section methods.
            return (Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("UseAlias", "0"), CultureInfo.InvariantCulture) > 0
                ? Zennelia.Common.Registry.GetServerValue("databaseAlias", "FRILODATABASE")
                : Zennelia.Common.Registry.GetServerValue("databasePath", "D:\\ZenneliaStatik\\FBData\\ZenneliaDB.FFD")) + "";
        }

        public static string CrossSectionPath()
        {
            // path to crossSection database (cross sections default deliverd)
            bool isAlias = Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("UseAlias", "0"), CultureInfo.InvariantCulture) > 0;
            string pathDefault = Path.Combine(Zennelia.Environment.RootPath, @"FBData\ZenneliaCrossSections.FFD");
            return (isAlias
                ? Zennelia.Common.Registry.GetServerValue("crossSectionAlias", "frilocrossdb")
                : Zennelia.Common.Registry.GetServerValue("crossSectionPath", pathDefault)) + "";
        }

        public static string CrossSectionUserPath()
        {
            // path to crossSection database (cross sections made by user)
            bool isAlias = Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("UseAlias", "0"), CultureInfo.InvariantCulture) > 0;
            string pathDefault = Path.Combine(Zennelia.Environment.RootPath, @"FBData\UserCrossSections.FFD");
            return (isAlias
                ? Zennelia.Common.Registry.GetServerValue("crossSectionUserAlias", "usercrossdb")
                : Zennelia.Common.Registry.GetServerValue("crossSectionUserPath", pathDefault)) + "";
        }

        public static string UserPath()
        {
            return Zennelia.Environment.UserPathCU;
        }

        /// <summary>
        /// The Connections entry from a /c ini file wins; otherwise Connections.XML in the user
        /// folder is used.
        /// </summary>
        public static string ConnectionsPath()
        {
            CheckIniFile();

            if (string.IsNullOrEmpty(_mConnectionspath))
                return Path.Combine(Zennelia.Environment.UserPathCU, "Connections.XML");

            return _mConnectionspath;
        }

        public static bool UseAlias()
        {
            return Convert.ToInt32(Zennelia.Common.Registry.GetServerValue("UseAlias", "0"), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// The argument after a /c switch, matched case-insensitively, is taken as the ini path.
        /// The file is read in lower case, and every line containing "connections" and an '=' sets
        /// the path to the text after the first '='. The last such line therefore wins, and the
        /// stored path is lower-cased and untrimmed. If the file cannot be opened, StreamReader
        /// throws and the flag stays false, so the next call tries again.
        /// </summary>
        private static void CheckIniFile()
        {
            if (_mIniChecked)
                return;


            ArgType arg = ArgType.Undefined;
            var path = "";

            // Loop through command line args
            foreach (string s in Environment.GetCommandLineArgs())
            {
                if (arg == ArgType.IniFile)
                {
                    path = s;
                    arg = ArgType.Undefined;
                }

                if (s.ToLower() == "/c") // command line given ini file
                    arg = ArgType.IniFile;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // User specified extended paths
                using (var sr = new StreamReader(path))
                {
                    while (sr.Peek() >= 0)
                    {
                        string l = sr.ReadLine()?.ToLower();
                        if (l != null && l.Contains("connections"))
                        {
                            int i;
                            if ((i = l.IndexOf('=')) >= 0)
                                _mConnectionspath = l.Substring(i + 1);
                        }
                    }
                }
            }

            _mIniChecked = true;
        }

        private static string GetServerString (string valueName, string defaultValue)
        {
            return Zennelia.Common.Registry.GetServerValue(valueName, defaultValue).ToString ();
        }

    }
}
