/*
 * Converts a string dictionary to and from XML text whose Data element holds one child per entry,
 * named by the key with the value as text. ConvertToString writes that form and
 * ConvertToDictionary reads it back through XElementHelper.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Zennelia.Xml
{
    public static class XmlDictionaryConverter
    {
        public static void ConvertToDictionary(string xmlString, Dictionary<string, string> dictionary)
        {
            // Cleared first, so empty or unparseable input leaves the dictionary empty.
            dictionary.Clear();

            var rootXElement = XElementHelper.GetDataElementFrom(xmlString);

            if (rootXElement == null) { return; }

            foreach (var xElement in rootXElement.Elements())
            {
                var key   = xElement.Name.ToString();
                var value = xElement.Value;

                // A repeated tag overwrites, keeping its last value.
                dictionary[key] = value;
            }
        }

        public static string ConvertToString(Dictionary<string, string> dictionary)
        {
            // An empty dictionary gives string.Empty, which GetDataElementFrom turns into null, so
            // the round trip stays empty.
            if (dictionary.Count == 0) { return string.Empty; }

            var            keys  = dictionary.Keys;
            var rootXElement = XElementHelper.CreateDataElement();

            foreach (var key in keys) {
                // Each key becomes an element name, so a key that is not a valid XML name throws
                // here.
                rootXElement.Add(new XElement(key, dictionary[key]));
            }

            return rootXElement.ToString();
        }
    }
}
