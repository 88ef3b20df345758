using System;
using System.Linq;
using System.Windows.Forms;
using Zennelia.InstallSync.Properties;

namespace Zennelia.InstallSync
{
    static class Program
    {
        /// <summary>
        /// Arguments: [base URL] [sync folder] [/intern]; missing ones come from the settings.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // "/intern" is removed at any position before the positional arguments are counted, so
            // "/intern url dir" works.
            string[] values = args.Where(arg => arg != "/intern").ToArray();
            string baseUrl = values.Length > 0 ? values[0] : Settings.Default.BaseUrl;
            // With a single argument, only the sync folder comes from the settings.
            string syncDir = values.Length > 1 ? values[1] : Settings.Default.SyncDir;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(baseUrl, syncDir));
        }
    }
}
