/*
 * A generic tree in which each node holds a name, a value and an ordered list of children, looked
 * up by name while ignoring case. Nodes created through AddChild get their Parent link set. Nested
 * XML elements can be loaded into a string tree, and a tree can be written back as nested
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Zennelia.Xml;

namespace Zennelia.Collections
{
    public class NamedTreeNode<T>
    {
        private readonly List<NamedTreeNode<T>> _children = new List<NamedTreeNode<T>>();
        public NamedTreeNode<T> this[int i]
        {
            get { return _children[i]; }
        }
        public NamedTreeNode<T> Parent { get; set; }
        public T Value { get; set; }
        public string Name { get; set; }

        public NamedTreeNode()
        {
        }

        public NamedTreeNode(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public bool ContainsNode(string name)
        {
            return FindeNode(name) != null;
        }
        public NamedTreeNode<T> FindeNode(string name)
        {
            // Scans the children in insertion order and returns the first whose name matches
            // ignoring case, or null, so a later duplicate name added through AddChild is never
            // found.
            return _children.Find(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Keeps one child per name by overwriting the value of the first match instead of adding
        /// another.
        /// </summary>
        public NamedTreeNode<T> AssureChild(string name, T value)
        {
            var node = FindeNode(name);
            if (node == null)
                node = AddChild(name, value);
            else
                node.Value = value;

            return node;
        }

        public T this[string name]
        {
            // A missing name makes FindeNode return null, so this throws; TryGetValue is the
            // non-throwing lookup.
            get { return FindeNode(name).Value; }
            set
            {
                var node = FindeNode(name);
                if (node == null)
                {
                    AddChild(name, value);
                    return;
                }
                node.Value = value;
            }
        }

        /// <summary>
        /// When no child matches, value keeps whatever the caller passed in and false is returned.
        /// </summary>
        public bool TryGetValue(string name, ref T value)
        {
            var result = true;

            var resultNode = FindeNode(name);
            if (resultNode != null)
                value = resultNode.Value;
            else
                result = false;

            return result;
        }

        public ICollection<NamedTreeNode<T>> Children
        {
            get { return _children; }
        }

        public NamedTreeNode<T> AddChild(string name, T value)
        {
            var node = new NamedTreeNode<T>(name, value) { Parent = this };
            _children.Add(node);
            return node;
        }

        public bool RemoveChild(NamedTreeNode<T> node)
        {
            return _children.Remove(node);
        }

        public void Traverse(Action<T> action)
        {
            action(Value);
            foreach (var child in _children)
                child.Traverse(action);
        }

        public IEnumerable<T> Flatten()
        {
            // Walks the tree in pre-order, but Union drops repeated values, so a root "a" with
            // children "b" and "a" yields only a, b.
            return new[] { Value }.Union(_children.SelectMany(x => x.Flatten()));
        }

        public void Load(XmlNode settingsNode, NamedTreeNode<string> settings)
        {
            var xnl = settingsNode.ChildNodes;
            foreach (XmlNode xn in xnl)
            {
                // Nodes without child nodes, such as empty elements and text nodes themselves, are
                // skipped.
                if (xn.HasChildNodes)
                {
                    // Only a single child node gives a value, so <a><b>2</b></a> stores "2" on
                    // both a and b, while two children give "".
                    var xnInnerText = xn.ChildNodes.Count > 1 ? "" : xn.InnerText;
                    var s = settings.AddChild(xn.Name, xnInnerText);
                    Load(xn, s);
                }
            }
        }

        /// <summary>
        /// can be used to save a xml tree representation
        /// </summary>
        /// <param name="settingsNode">if called from outside, use the root node!</param>
        public void SaveTreeToXml(NamedTreeNode<T> settingsNode, XmlNode settingsXmlNode)
        {
            if (settingsNode.Children.Count > 0)
                foreach (var childNode in settingsNode.Children)
                {
                    // The root itself is never written, only its descendants, each value through
                    // ToString.
                    var n = settingsXmlNode.AppendChildNode(childNode.Name, childNode.Value.ToString());
                    SaveTreeToXml(childNode, n);
                }
        }
    }
}
