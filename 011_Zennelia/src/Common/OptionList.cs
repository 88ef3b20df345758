using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zennelia.Common
{
    /// <summary>
    /// The add-on options of the active release (Option elements of Programs.xml).
    /// </summary>
    public class OptionList
    {
        public List<OptionItem> OptionsList { get; } = new List<OptionItem>();

        /// <summary>
        /// Each call reads the catalogue file again; nothing is cached.
        /// </summary>
        public static OptionList CreateInstance()
        {
            var list = new OptionList();
            var catalogue = ProgramList.LoadCatalogue(Path.Combine(Zennelia.Environment.ReleasePath, ProgramList.CatalogueFileName));
            if (catalogue != null)
            {
                // A missing Key attribute makes the int cast throw. A missing Name gives "".
                list.OptionsList.AddRange(catalogue.Elements("Option").Select(c => new OptionItem { Key = (int)c.Attribute("Key"), Name = (string)c.Attribute("Name") ?? "" }));
            }
            return list;
        }
    }

    public class OptionItem
    {
        public int Key { get; set; }

        public string Name { get; set; }
    }
}
