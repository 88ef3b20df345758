namespace SelroVo.Models
{
    /// <summary>
    /// Combo box entry: the text shown, a number and an optional object.
    /// </summary>
    public class ComboBoxItem
    {
        public ComboBoxItem(string description, int index, object tag = null)
        {
            Description = description;
            Index = index;
            Tag = tag;
        }

        public string Description { get; }

        public int Index { get; }

        public object Tag { get; }

        public override string ToString()
        {
            return Description;
        }
    }
}
