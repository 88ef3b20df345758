/*
 * Parses an XML string and returns its Data element, and reads typed child values that fall back
 * to a preset. The parsed document is placed under a temporary root so that Element(Data) finds it
 * only when the string's top element is Data; CreateDataElement builds the matching empty element
 * for writers.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Zennelia.Xml
{
    public static class XElementHelper
    {
        private const string Data = "Data";

        public static XElement GetDataElementFrom(string xmlString)
        {
            // Only the empty string short-circuits; a null string reaches StringReader, which
            // throws.
            if (xmlString == string.Empty) { return null; }

            var xElement = new XElement("root");

            try {
                using (var reader = new XmlTextReader(new StringReader(xmlString))) {
                    // A document carrying a DTD throws XmlException and so yields null.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    xElement.Add(XElement.Load(reader));
                }
            } catch (XmlException) {
                xElement = null;
            }

            // For "<Data><A>1</A></Data>" this returns the Data element; for "<Other/>" or
            // unparseable text it returns null.
            return xElement?.Element(Data);
        }

        public static XElement CreateDataElement()
        {
            return new XElement(Data);
        }



        /*
         * XElement拡張
         */
        // エラー時は指定のデフォルト値を返す
        public static bool Element(this XElement element, string tag, bool preset = false)
        {
            // A missing tag gives a null Value, so TryParse fails and preset comes back; "yes"
            // also falls back.
            if(!bool.TryParse(element.Element(tag)?.Value, out bool b)) { return preset; }
            return b;
        }

        public static int Element(this XElement element, string tag, int preset = 0)
        {
            if (!int.TryParse(element.Element(tag)?.Value, out int i)) { return preset; }
            return i;
        }

        public static float Element(this XElement element, string tag, float preset = 0)
        {
            // float.TryParse uses the current culture, so "1.5" may fail and return preset where
            // the decimal separator is a comma.
            if (!float.TryParse(element.Element(tag)?.Value, out float f)) { return preset; }
            return f;
        }
    }
}
