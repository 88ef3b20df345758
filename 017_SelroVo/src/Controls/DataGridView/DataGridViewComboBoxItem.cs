using System;

namespace SelroVo.Controls.DataGridView
{
    /// <summary>
    /// One option of a settings combo cell: Key is stored, Value is shown. All options of a cell
    /// carry the registry value name and the handler that stores the choice.
    /// </summary>
    public class DataGridViewComboBoxItem
    {
        public DataGridViewComboBoxItem(int key, string value, string registryKey, EventHandler<DataGridViewComboBoxItemEventArgs> handler)
        {
            Key = key;
            Value = value;
            RegistryKey = registryKey;
            Handler = handler;
        }

        public int Key { get; }

        public string Value { get; }

        public string RegistryKey { get; }

        public EventHandler<DataGridViewComboBoxItemEventArgs> Handler { get; }
    }
}
