using System;

namespace SelroVo.Controls.DataGridView
{
    /// <summary>
    /// Carries only the registry value name. The chosen Key is not part of it.
    /// </summary>
    public class DataGridViewComboBoxItemEventArgs : EventArgs
    {
        public DataGridViewComboBoxItemEventArgs(string registryKey)
        {
            RegistryKey = registryKey;
        }

        public string RegistryKey { get; }
    }
}
