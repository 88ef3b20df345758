using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Zennelia.Tests
{
    /// <summary>
    /// A temporary folder, and registry Directories values pointing the product into it; both
    /// are restored on Dispose.
    /// </summary>
    internal sealed class TestFolders : IDisposable
    {
        /// <summary>
        /// The values live under HKLM, so the tests need a process allowed to write there.
        /// </summary>
        private const string KeyDirectories = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
        private readonly Dictionary<string, object> _saved = new Dictionary<string, object>();

        public TestFolders()
        {
            // A GUID in the name keeps concurrent test runs from sharing or deleting each other's
            // folder.
            Root = Path.Combine(Path.GetTempPath(), "zennelia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        public string Root { get; }

        public string Sub(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        /// <summary>
        /// Sets an HKLM Directories value (InstallPath, current, ...).
        /// </summary>
        public void SetDirectory(string name, string value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyDirectories))
            {
                // Only the first original value is kept, so repeated calls for one name still
                // restore the value from before the test.
                if (!_saved.ContainsKey(name)) { _saved[name] = key.GetValue(name); }
                key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyDirectories))
            {
                foreach (var item in _saved)
                {
                    // A null saved value means the name did not exist before; false keeps
                    // DeleteValue from throwing if it is already gone.
                    if (item.Value == null) { key.DeleteValue(item.Key, false); }
                    else { key.SetValue(item.Key, item.Value); }
                }
            }
            // Recursive, so files and subfolders the test created are removed too.
            Directory.Delete(Root, true);
        }
    }
}
