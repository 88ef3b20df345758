using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zennelia.Common
{
    /// <summary>
    /// The programs of the active release, read from its catalogue Programs.xml:
    /// &lt;Programs&gt;&lt;Program Key="" Name="" Version="24/1" Exe="" Type="DC"&gt;&lt;Relation Key="" OverrideDefault="true"/&gt;&lt;/Program&gt;&lt;Option Key="" Name=""/&gt;&lt;/Programs&gt;.
    /// </summary>
    public class ProgramList
    {
        internal const string CatalogueFileName = "Programs.xml";
        private const string ToolsIntfFileName = "ProgramList.xml";

        private static readonly object InstanceLock = new object();
        private static ProgramList _instance;

        private readonly string _catalogueFile;

        private ProgramList(string catalogueFile)
        {
            _catalogueFile = catalogueFile;
            var relations = new ProgramRelations();
            var catalogue = LoadCatalogue(catalogueFile);
            // A missing catalogue leaves Programms empty instead of failing.
            if (catalogue == null)
            {
                return;
            }

            // Exe paths in the catalogue are relative to the folder that holds the catalogue.
            var releasePath = Path.GetDirectoryName(catalogueFile);
            foreach (var element in catalogue.Elements("Program"))
            {
                // Only Type="DC" creates a DCProgram; any other or missing type gives a
                // BaseProgram.
                BaseProgram program = (string)element.Attribute("Type") == "DC" ? new DCProgram() : new BaseProgram();
                // A missing Key throws, and the whole list then fails to load.
                program.Key = (int)element.Attribute("Key");
                program.Name = (string)element.Attribute("Name") ?? "";
                program.Version = (string)element.Attribute("Version") ?? "";
                // Only non-empty versions are parsed. A malformed one throws FormatException out
                // of the constructor.
                if (program.Version.Length > 0)
                {
                    program.Year = ProgramVersionParser.ParseYear(program.Version);
                    program.Revision = ProgramVersionParser.ParseRevision(program.Version);
                }
                var exe = (string)element.Attribute("Exe");
                // Without an Exe attribute ExePath stays null, so CanStart is false.
                program.ExePath = string.IsNullOrEmpty(exe) ? null : Path.Combine(releasePath, exe);
                program.DefaultKey = program.Key;
                // With a duplicate key, the later element replaces the earlier one.
                Programms[program.Key] = program;

                // ToDictionary throws on two Relation elements with the same Key. A missing
                // OverrideDefault counts as false.
                var related = element.Elements("Relation").ToDictionary(c => (int)c.Attribute("Key"), c => ((bool?)c.Attribute("OverrideDefault")) ?? false);
                if (related.Count > 0)
                {
                    relations.AddRelation(program, related);
                }
            }
            // Runs after every program is read, so a relation may point to a program that appears
            // later in the file.
            relations.ProcessProgramRelationships(Programms);
        }

        /// <summary>
        /// The list of the active release; read again when the active release changes.
        /// </summary>
        public static ProgramList Instance
        {
            get
            {
                // The path is computed on each access. A change of the active release makes the
                // next access rebuild the list.
                var file = Path.Combine(Zennelia.Environment.ReleasePath, CatalogueFileName);
                lock (InstanceLock)
                {
                    // Only the path is compared, so edits to the same file are not picked up until
                    // the release changes.
                    if (_instance == null || _instance._catalogueFile != file)
                    {
                        _instance = new ProgramList(file);
                    }
                    return _instance;
                }
            }
        }

        public Dictionary<int, BaseProgram> Programms { get; } = new Dictionary<int, BaseProgram>();

        /// <summary>
        /// The program with this key; null when unknown.
        /// </summary>
        public BaseProgram this[int key]
        {
            get
            {
                BaseProgram program;
                return Programms.TryGetValue(key, out program) ? program : null;
            }
        }

        /// <summary>
        /// The program with this name (case ignored); null when none.
        /// </summary>
        public BaseProgram FromName(string shortName)
        {
            return Programms.Values.FirstOrDefault(c => string.Equals(c.Name, shortName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the program list with the user's language settings for the tools into the user
        /// folder (ProgramList.xml).
        /// </summary>
        public static void WriteForToolsIntf()
        {
            // Each language setting defaults to English when it is missing or not a number.
            var root = new XElement("ProgramList",
                new XAttribute("LanguageShell", Registry.GetSettings("LanguageShell", Zennelia.Environment.EnglishLanguage)),
                new XAttribute("LanguageOut", Registry.GetSettings("LanguageOut", Zennelia.Environment.EnglishLanguage)),
                new XAttribute("LanguageAdmin", Registry.GetSettings("LanguageAdmin", Zennelia.Environment.EnglishLanguage)));
            // Sorted by key, so the file order does not depend on the catalogue order.
            foreach (var program in Instance.Programms.Values.OrderBy(c => c.Key))
            {
                root.Add(new XElement("Program",
                    new XAttribute("Key", program.Key),
                    new XAttribute("Name", program.Name),
                    new XAttribute("Version", program.Version),
                    new XAttribute("Path", program.ExePath ?? ""),
                    new XAttribute("DefaultKey", program.DefaultKey)));
            }
            // Overwrites an existing file. The user folder must already exist, or Save throws.
            root.Save(Path.Combine(Zennelia.Environment.UserPathCU, ToolsIntfFileName));
        }

        internal static XElement LoadCatalogue(string catalogueFile)
        {
            // Returns null only when the file is missing; a malformed file throws from
            // XElement.Load.
            return File.Exists(catalogueFile) ? XElement.Load(catalogueFile) : null;
        }
    }
}
