using System.Globalization;
using System.Xml;

namespace Zennelia.Xml
{
    public static class XmlNodeExtensions
    {
        public static XmlNode AppendChildNode(this XmlNode node, string name)
        {
            // OwnerDocument is null only when the node is itself the document, which then creates
            // the element.
            var document = node.OwnerDocument ?? (XmlDocument)node;
            return node.AppendChild(document.CreateElement(name));
        }

        public static XmlNode AppendChildNode(this XmlNode node, string name, string value)
        {
            var child = node.AppendChildNode(name);
            child.InnerText = value;
            return child;
        }

        public static XmlNode AppendChildNode(this XmlNode node, string name, float value)
        {
            // Invariant culture writes "1.5" with a dot on every locale, so GetChildNodeValue
            // reads it back.
            return node.AppendChildNode(name, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns def when the child is missing or its text is no number.
        /// </summary>
        public static float GetChildNodeValue(this XmlNode node, string name, float def)
        {
            // The name is an XPath expression relative to node; only the first match is read.
            var child = node.SelectSingleNode(name);
            if (child == null) { return def; }

            float value;
            return float.TryParse(child.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
        }
    }
}
