using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;
using Zennelia.Collections;
using Zennelia.Xml;

namespace Zennelia.Tests
{
    public class XmlHelperTests
    {
        [Fact]
        public void PrefixHeightAndSettingsTreeRoundTrip()
        {
            using (var folders = new TestFolders())
            {
                PositionPrefixSizeXml.SavePrefixHeight(folders.Root, 12.5f);
                Assert.Contains("<Size>", File.ReadAllText(Path.Combine(folders.Root, "PrefixSize.xml")));
                Assert.True(PositionPrefixSizeXml.TryGetPrefixHeight(folders.Root, out var height));
                Assert.Equal(12.5f, height);
            }

            var tree = new NamedTreeNode<string>();
            tree.AddChild("Print", "").AddChild("Margin", "10");
            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement("Settings"));
            // The node passed in writes no element of its own, and Print's empty value gives it no
            // text, only its child.
            tree.SaveTreeToXml(tree, root);
            Assert.Equal("<Settings><Print><Margin>10</Margin></Print></Settings>", document.OuterXml);

            var loaded = new NamedTreeNode<string>();
            loaded.Load(root, loaded);
            // "print" finds the node added as "Print", so FindeNode ignores case.
            Assert.Equal("10", loaded.FindeNode("print")["Margin"]);

            var dictionary = new Dictionary<string, string>();
            // A dictionary written to a string and read back keeps its entries.
            XmlDictionaryConverter.ConvertToDictionary(XmlDictionaryConverter.ConvertToString(new Dictionary<string, string> { { "Mode", "2" } }), dictionary);
            Assert.Equal("2", dictionary["Mode"]);
        }

        [Fact]
        public void MissingOrBrokenXmlGivesDefaults()
        {
            using (var folders = new TestFolders())
            {
                // With no file the result is false and the height 0.
                Assert.False(PositionPrefixSizeXml.TryGetPrefixHeight(folders.Root, out var height));
                Assert.Equal(0f, height);
                File.WriteAllText(Path.Combine(folders.Root, "PrefixSize.xml"), "<Size><Height>abc</Height></Size>");
                // A file whose height does not parse still gives true, with height 0.
                Assert.True(PositionPrefixSizeXml.TryGetPrefixHeight(folders.Root, out height));
                Assert.Equal(0f, height);
            }

            var dictionary = new Dictionary<string, string> { { "old", "1" } };
            XmlDictionaryConverter.ConvertToDictionary("<Data><a>", dictionary);
            // Unparsable XML clears the target instead of keeping its old entries.
            Assert.Empty(dictionary);
        }
    }
}
