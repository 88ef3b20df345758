using System;
using System.Linq;
using Microsoft.Win32;

namespace Zennelia.Tests.SelroVoBase
{
    /// <summary>
    /// Keeps registry values a test changes and puts them back afterwards (Mono's registry is the
    /// machine's).
    /// </summary>
    internal sealed class RegistrySnapshot : IDisposable
    {
        private readonly RegistryHive _hive;
        private readonly string _key;
        private readonly Tuple<string, object>[] _values;

        public RegistrySnapshot(RegistryHive hive, string key, params string[] names)
        {
            _hive = hive;
            _key = key;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                // A missing key or value is kept as null.
                _values = names.Select(n => Tuple.Create(n, subKey?.GetValue(n))).ToArray();
            }
        }

        public void Dispose()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.CreateSubKey(_key))
            {
                foreach (Tuple<string, object> value in _values)
                {
                    if (value.Item2 == null)
                    {
                        // No error if the value is already gone.
                        subKey.DeleteValue(value.Item1, false);
                    }
                    else
                    {
                        // The value kind follows the stored object's type.
                        subKey.SetValue(value.Item1, value.Item2);
                    }
                }
            }
        }
    }
}
