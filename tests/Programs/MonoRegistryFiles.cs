using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Zennelia.Tests.Programs
{
    /// <summary>
    /// Prepares and reads the registry of a program started with its own MONO_REGISTRY_PATH.
    /// </summary>
    internal static class MonoRegistryFiles
    {
        /// <summary>
        /// Mono's registry keeps each key's values in the file values.xml of the key's folder.
        /// </summary>
        internal static void Write(string key, params (string Name, string Value)[] values)
        {
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                              new XElement("values", values.Select(v => new XElement("value", new XAttribute("name", v.Name),
                                                                                        new XAttribute("type", "string"), v.Value))).ToString());
        }

        internal static Dictionary<string, string> Read(string key)
        {
            try
            {
                return XDocument.Load(Path.Combine(key, "values.xml")).Root.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
            }
            catch (Exception e) when (e is IOException || e is XmlException)
            {
                return new Dictionary<string, string>();
            }
        }
    }
}
