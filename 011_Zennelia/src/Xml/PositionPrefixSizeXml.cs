/*
 * Records one float height per folder in a PrefixSize.xml file inside that folder, shaped as a
 * Size root element with a Height child. Saving removes any existing file and writes a new
 * document; reading reports false when the file or its Size root is absent. Values are written and
 * read through the AppendChildNode and GetChildNodeValue helpers.
 */
using System.IO;
using System.Xml;

namespace Zennelia.Xml
{
    /// <summary>
    /// 接頭語の高さをフォルダー毎に記録する
    /// </summary>
    public static class PositionPrefixSizeXml
    {
        private const string XmlFile = "PrefixSize.xml";
        private const string Size    = "Size";
        private const string Height  = "Height";

        private static string GetXmlFilePath(string folderPath)
        {
            return Path.Combine(folderPath, XmlFile);
        }

        #region 保存
        public static void SavePrefixHeight(string folderPath, float height)
        {
            // If Save then fails, the folder is left with no file rather than the old one.
            DeleteXml(folderPath);

            //---
            string xmlfilePath = GetXmlFilePath(folderPath);
            var    xmlDocument = new XmlDocument();

            // Size becomes the document root, which TryGetPrefixHeight looks up by the same name.
            var sizeNode = xmlDocument.AppendChildNode(Size);
            sizeNode.AppendChildNode(Height, height);

            xmlDocument.Save(xmlfilePath);
        }
        #endregion

        #region 内容参照
        public static bool TryGetPrefixHeight(string folderPath, out float height)
        {
            // Every false return leaves height at 0, and the same 0 is handed to GetChildNodeValue
            // below.
            height = 0f;

            string xmlfilePath = GetXmlFilePath(folderPath);

            if (!File.Exists(xmlfilePath)) { return false; }

            //---
            var xmlDocument = new XmlDocument();
            // Malformed XML throws XmlException here; it is not caught in this method.
            xmlDocument.Load(xmlfilePath);

            var roomNode = xmlDocument.SelectSingleNode(Size);
            if (roomNode == null) { return false; }

            // True is returned once Size exists, whatever the Height lookup yields.
            height = roomNode.GetChildNodeValue(Height, height);

            return true;
        }
        #endregion

        #region 削除
        public static void DeleteXml(string folderPath)
        {
            string xmlfilePath = GetXmlFilePath(folderPath);

            // A missing file is a no-op.
            if (File.Exists(xmlfilePath)) { File.Delete(xmlfilePath); }
        }
        #endregion
    }
}
