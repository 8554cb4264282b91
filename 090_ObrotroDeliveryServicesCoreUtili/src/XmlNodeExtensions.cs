using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// XPath and DOM helpers. Most query methods accept a null node and return null, false or an
    /// empty sequence instead of throwing.
    /// </summary>
    public static class XmlNodeExtensions
    {
        public static void SaveWithRetry(this XmlDocument xmlDocument, [Localizable(false)] string filename, 
            int retries = 5, int retryDelay = 100, int retryDelayMultiplier = 2)
        {
            // With the defaults there are 6 save attempts. The waits between them are 100, 200,
            // 400, 800 and 1600 ms, and the last IOException is rethrown.
            var count = 0;
            while (true)
            {
                try
                {
                    xmlDocument.Save(filename);
                    break;
                }
                catch (IOException)
                {
                    // Only IOException is retried, for example when another process has the file
                    // locked. Any other exception is thrown at once.
                    if (count >= retries)
                    {
                        throw;
                    }

                    Trace.WriteLine("XmlDocument:Retrying exclusive access to save: " + filename);

                    Thread.Sleep(retryDelay);

                    // The delay grows geometrically. A multiplier of 1 gives fixed delays, and
                    // large values can overflow int.
                    retryDelay *= retryDelayMultiplier;

                    ++count;
                }
            }
        }

        public static String ToXml(this XmlDocument xmlDocument)
        {
            using (var stringWriter = new StringWriter())
            {
                // Saving to a StringWriter writes a declaration with encoding="utf-16", because
                // that is the writer's encoding.
                xmlDocument.Save(stringWriter);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Finds the needed element, attribute or text and returns its value.
        /// </summary>
        /// <param name="xmlNode">The xml node.</param>
        /// <param name="nsMgr">Namespace manager</param>
        /// <param name="xpathFormat">xpath including format parameters</param>
        /// <param name="args">arguments to be formatted</param>
        /// <returns></returns>
        public static string SelectText(this XmlNode xmlNode, XmlNamespaceManager nsMgr, [Localizable(false)] string xpathFormat, params object[] args)
        {
            // The xpath is always passed through string.Format, so literal braces in it must be
            // doubled even when no args are given.
            var xpath = string.Format(xpathFormat, args);
            var foundNode = xmlNode?.SelectSingleNode(xpath, nsMgr);
            // Returns null when nothing matches, when the node itself is null, or when the match
            // is neither an element nor an attribute.
            return foundNode != null ? ExtractText(foundNode) : null;
        }

        public static string SelectText(this XmlNode xmlNode, [Localizable(false)] string xpathFormat, params object[] args)
        {
            var xpath = string.Format(xpathFormat, args);
            var foundNode = xmlNode?.SelectSingleNode(xpath);
            return foundNode != null ? ExtractText(foundNode) : null;
        }

        private static string ExtractText(XmlNode foundNode)
        {
            switch (foundNode.NodeType)
            {
                case XmlNodeType.Element:
                    // Only the first child's text is returned. For an element such as
                    // <a>x<b/>y</a> the result is "x".
                    return foundNode.FirstChild?.InnerText;
                case XmlNodeType.Attribute:
                    return foundNode.Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Selects the first child element that matches the specified xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under..</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static XmlElement SelectElement(this XmlNode xmlNode, [Localizable(false)] string xpath, params object[] args)
        {
            // Returns the first match in document order, or null.
            return xmlNode?.SelectElements(xpath, args).FirstOrDefault();
        }

        /// <summary>
        /// Selects the first child element that matches the specified xpath. Uses the specified namespace manager
        /// for resolving any namespace prefixes used in the xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under..</param>
        /// <param name="nsMgr">Namespace manager</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static XmlElement SelectElement(this XmlNode xmlNode, XmlNamespaceManager nsMgr, [Localizable(false)] string xpath, params object[] args)
        {
            return xmlNode?.SelectElements(nsMgr, xpath, args).FirstOrDefault();
        }

        /// <summary>
        /// Checks whether the node has a child or descendant element that matches the specified xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under..</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool HasElement(this XmlNode xmlNode, [Localizable(false)] string xpath, params object[] args)
        {
            // A null node gives false rather than throwing.
            return xmlNode != null && xmlNode.SelectElements(xpath, args).Any();
        }

        /// <summary>
        /// Checks whether the node has a child or descendant element that matches the specified xpath.
        /// Uses the specified namespace manager for resolving any namespace prefixes used in the xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under..</param>
        /// <param name="nsMgr">Namespace manager</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool HasElement(this XmlNode xmlNode, XmlNamespaceManager nsMgr, [Localizable(false)] string xpath, params object[] args)
        {
            return xmlNode != null && xmlNode.SelectElements(nsMgr, xpath, args).Any();
        }

        /// <summary>
        /// Selects child or desendant elements that matches the specified xpath. Uses the specified namespace manager
        /// for resolving any namespace prefixes used in the xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under.</param>
        /// <param name="nsMgr">Namespace manager</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IEnumerable<XmlElement> SelectElements(this XmlNode xmlNode, XmlNamespaceManager nsMgr, [Localizable(false)] string xpath, params object[] args)
        {
            // Non-element matches such as text or attributes are filtered out rather than causing
            // an error.
            return xmlNode.SelectNodesOfType<XmlElement>(nsMgr, xpath, args);
        }

        /// <summary>
        /// Selects child or desendant elements that matches the specified xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under.</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IEnumerable<XmlElement> SelectElements(this XmlNode xmlNode, [Localizable(false)] string xpath, params object[] args)
        {
            return xmlNode.SelectNodesOfType<XmlElement>(xpath, args);
        }

        /// <summary>
        /// Selects child or desendant attributes that matches the specified xpath. Uses the specified namespace manager
        /// for resolving any namespace prefixes used in the xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under.</param>
        /// <param name="nsMgr">Namespace manager</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IEnumerable<XmlAttribute> SelectAttributes(this XmlNode xmlNode, XmlNamespaceManager nsMgr, [Localizable(false)] string xpath, params object[] args)
        {
            return xmlNode.SelectNodesOfType<XmlAttribute>(nsMgr, xpath, args);
        }

        /// <summary>
        /// Selects child or desendant attributes that matches the specified xpath.
        /// </summary>
        /// <param name="xmlNode">The node to search under.</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IEnumerable<XmlAttribute> SelectAttributes(this XmlNode xmlNode, [Localizable(false)] string xpath, params object[] args)
        {
            return xmlNode.SelectNodesOfType<XmlAttribute>(xpath, args);
        }

        private static IEnumerable<TNode> SelectNodesOfType<TNode>(this XmlNode xmlNode, 
            XmlNamespaceManager nsMgr, 
            [Localizable(false)] string xpath, params object[] args) where TNode : XmlNode
        {
            // Unlike SelectText, formatting happens only when args are given. Without args, braces
            // in the xpath are used as they are.
            var selectString = args != null && args.Length > 0 ?
                                    string.Format(xpath, args) :
                                    xpath;

            // With a null node this returns an empty sequence. OfType is lazy, so it follows
            // changes made to the live XmlNodeList while it is being enumerated.
            var nodes = xmlNode?.SelectNodes(selectString, nsMgr);
            return nodes == null
                ? Enumerable.Empty<TNode>()
                : nodes.OfType<TNode>();
        }

        private static IEnumerable<TNode> SelectNodesOfType<TNode>(this XmlNode xmlNode, 
            [Localizable(false)]string xpath, params object[] args) where TNode : XmlNode
        {
            var selectString = args != null && args.Length > 0 ?
                                    string.Format(xpath, args) :
                                    xpath;

            var nodes = xmlNode?.SelectNodes(selectString);
            return nodes == null
                ? Enumerable.Empty<TNode>()
                : nodes.OfType<TNode>();
        }

        /// <summary>
        /// Creates the child element, adds it as a child to the node and returns it.
        /// </summary>
        /// <param name="xmlNode">The node that should be a parent of the new element.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <returns></returns>
        public static XmlElement CreateChildElement(this XmlNode xmlNode, [Localizable(false)] string elementName)
        {            
            // Unlike the query helpers, the builders below throw on null input.
            if (xmlNode == null)
            {
                throw new ArgumentNullException(nameof(xmlNode));
            }

            if (string.IsNullOrEmpty(elementName))
            {
                throw new ArgumentNullException(nameof(elementName));
            }

            var xmlDocument = xmlNode.OwnerDocument;
            // An XmlDocument has no OwnerDocument, so it cannot be used directly as the parent
            // here; call this on its root element instead.
            if (xmlDocument == null)
            {
                throw new ArgumentException("No owner document for node", nameof(xmlNode));
            }

            // The element is created without a namespace, even when the parent element has one.
            var newElement = xmlDocument.CreateElement(elementName);
            xmlNode.AppendChild(newElement);
            return newElement;
        }

        /// <summary>
        /// Appends several child nodes to the specified parent node.
        /// </summary>
        /// <param name="xmlNode">The node to append child nodes to.</param>
        /// <param name="children">The list on nodes to be append.</param>
        public static void AppendChildren(this XmlNode xmlNode, IEnumerable<XmlNode> children)
        {
            // Nodes must already belong to the parent's document; foreign nodes need
            // AppendForeignChildren. Appending a node that already has a parent moves it.
            foreach (var child in children)
            {
                xmlNode.AppendChild(child);
            }
        }

        /// <summary>
        /// Appends several child nodes to the specified parent node.
        /// </summary>
        /// <param name="xmlNode">The node to append child nodes to.</param>
        /// <param name="children">The list on nodes to be append.</param>
        public static void AppendChildren(this XmlElement xmlNode, IEnumerable<XmlElement> children)
        {
            // Converts the elements to XmlNode so the call resolves to the general overload
            // instead of calling itself.
            AppendChildren(xmlNode, children.Cast<XmlNode>());
        }

        /// <summary>
        /// Imports the foreign children and appends them into the node tree.
        /// </summary>
        /// <param name="xmlNode">The node that is to be a parent of the foreign children.</param>
        /// <param name="foreignChildren">The foreign children.</param>
        /// <exception cref="System.ArgumentNullException">
        /// xmlNode;xmlNode is null
        /// or
        /// foreignChildren;foreignChildren is null
        /// </exception>
        /// <exception cref="System.ArgumentException">No owner document for node; xmlNode</exception>
        public static void AppendForeignChildren(this XmlNode xmlNode, IEnumerable<XmlNode> foreignChildren)
        {
            if (xmlNode == null)
            {
                throw new ArgumentNullException(nameof(xmlNode));
            }

            if (foreignChildren == null)
            {
                throw new ArgumentNullException(nameof(foreignChildren));
            }

            var xmlDocument = xmlNode.OwnerDocument;
            if (xmlDocument == null)
            {
                throw new ArgumentException("No owner document for node", nameof(xmlNode));
            }

            foreach (XmlNode foreignChild in foreignChildren)
            {
                // This is a deep import that copies the whole subtree into this document. The
                // source nodes stay where they were.
                var newNode = xmlDocument.ImportNode(foreignChild, true);
                xmlNode.AppendChild(newNode);
            }
        }

        /// <summary>
        /// Imports the foreign children and appends them into the node tree.
        /// </summary>
        /// <param name="xmlNode">The node that is to be a parent of the foreign children.</param>
        /// <param name="foreignChildren">The foreign children.</param>
        /// <exception cref="System.ArgumentNullException">
        /// xmlNode;xmlNode is null
        /// or
        /// foreignChildren;foreignChildren is null
        /// </exception>
        /// <exception cref="System.ArgumentException">No owner document for node; xmlNode</exception>
        public static void AppendForeignChildren(this XmlElement xmlNode, IEnumerable<XmlElement> foreignChildren)
        {
            // Converts the elements to XmlNode so the call resolves to the general overload
            // instead of calling itself.
            AppendForeignChildren(xmlNode, foreignChildren.Cast<XmlNode>());
        }

        /// <summary>
        /// Inserts a child into this node after the specified index position.
        /// </summary>
        /// <param name="xmlNode">The parent node.</param>
        /// <param name="newChild">The child node to be inserted.</param>
        /// <param name="index">The index position to insert at. Index positions begin at 1.</param>
        public static void InsertChildAt(this XmlNode xmlNode, XmlNode newChild, int index)
        {
            // Example: with children [a,b,c], index 1 inserts after a, index 3 or more appends,
            // and index 0 or less inserts before a.
            var children = xmlNode.ChildNodes;
            var numChildren = children.Count;
            var realIndex = index - 1; // Index positions are 1.. , lists are 0..
            
            if (numChildren == 0 || realIndex >= numChildren)
            {
                // No children, or after last child: append
                xmlNode.AppendChild(newChild);
            }
            else if (realIndex < 0)
            {
                // insert before first child
                xmlNode.InsertBefore(newChild, xmlNode.FirstChild);
            }
            else
            {
                // insert in the middle
                xmlNode.InsertAfter(newChild, children[realIndex]);
            }
        }

        /// <summary>
        /// Imports a child into this node after the specified index position.
        /// </summary>
        /// <param name="xmlNode">The parent node.</param>
        /// <param name="foreignChild">The foreign child node to be inserted (will be imported into this xml document).</param>
        /// <param name="index">The index position to insert at. Index positions begin at 1.</param>
        public static void InsertForeignChildAt(this XmlNode xmlNode, XmlNode foreignChild, int index)
        {
            if (xmlNode == null)
            {
                throw new ArgumentNullException(nameof(xmlNode));
            }

            if (foreignChild == null)
            {
                throw new ArgumentNullException(nameof(foreignChild));
            }

            var xmlDocument = xmlNode.OwnerDocument;
            if (xmlDocument == null)
            {
                throw new ArgumentException("No owner document for node", nameof(xmlNode));
            }

            // The imported copy is inserted, not the foreign node itself, so the caller's node is
            // left untouched.
            var newNode = xmlDocument.ImportNode(foreignChild, true);
            InsertChildAt(xmlNode, newNode, index);
        }

        /// <summary>
        /// Removes the specified node from its parent.
        /// </summary>
        /// <param name="xmlNode">The child node to remove from its parent.</param>
        public static void RemoveFromParent(this XmlNode xmlNode)
        {
            if (xmlNode == null)
            {
                return;
            }

            var parent = xmlNode.ParentNode;
            // A node with no parent, or a null node, is silently ignored.
            parent?.RemoveChild(xmlNode);
        }
    }
}
