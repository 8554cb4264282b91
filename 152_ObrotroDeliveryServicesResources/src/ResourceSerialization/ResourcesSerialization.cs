/*
 * Keeps a registry of XML handlers supplied by components, which the resources serializer uses to
 * map element and attribute names to property names and value converters. AddComponent appends
 * each handler to a list and indexes it twice, by namespace plus local name for reading and by
 * property name. Every change then rebuilds Namespaces, which gives short prefixes to the
 * non-default namespaces. All state lives in static fields shared by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    public class AttributeHandlerInfo
    {
        public string NameSpace { get; set; }
        public string AttributeName { get; set; }
        public string PropertyName { get; set; }
        public IAttributeValueHandler ValueHandler { get; set; }
    }

    public class ElementHandlerInfo
    {
        public string NameSpace { get; set; }
        public string ElementName { get; set; }
        public string PropertyName { get; set; }
        public IXmlValueHandler ValueHandler { get; set; }
    }

    public static class ResourcesSerialization
    {
        /// <summary>
        /// This set holds the component only once, but adding the same component again still
        /// appends its handlers to the lists a second time.
        /// </summary>
        private static readonly HashSet<IXmlComponent> components = new HashSet<IXmlComponent>();

        private static readonly List<ElementHandlerInfo> elementHandlers = new List<ElementHandlerInfo>();
        private static readonly List<AttributeHandlerInfo> attributeHandlers = new List<AttributeHandlerInfo>();

        /// <summary>
        /// The outer key is the namespace and the inner key is the local name; AddComponent fills
        /// it and GetElementHandler reads it.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, ElementHandlerInfo>> elementToHandlerLookup =
            new Dictionary<string, Dictionary<string, ElementHandlerInfo>>();

        /// <summary>
        /// Keyed by property name alone, so a later handler with the same property name replaces
        /// the earlier one here, while both stay in elementHandlers.
        /// </summary>
        private static readonly Dictionary<string, ElementHandlerInfo> propertyToElementHandlerLookup =
            new Dictionary<string, ElementHandlerInfo>();

        private static readonly Dictionary<string, Dictionary<string, AttributeHandlerInfo>> attributeToHandlerLookup =
            new Dictionary<string, Dictionary<string, AttributeHandlerInfo>>();

        private static readonly Dictionary<string, AttributeHandlerInfo> propertyToAttributeHandlerLookup =
            new Dictionary<string, AttributeHandlerInfo>();


        public static XmlSerializerNamespaces Namespaces { get; private set; }

        private static string DefaultNamespace { get; set; }

        /// <summary>
        /// Namespaces starts empty, without even the default mapping, until ClearComponents or
        /// AddComponent calls UpdateNamespaces.
        /// </summary>
        static ResourcesSerialization()
        {
            Namespaces = new XmlSerializerNamespaces();
            DefaultNamespace = ResourcesDto.ResourcesNamespace;
        }

        /// <summary>
        /// Empties every list and lookup, then rebuilds Namespaces so that only the default
        /// namespace remains, mapped to the empty prefix.
        /// </summary>
        public static void ClearComponents()
        {
            elementHandlers.Clear();
            attributeHandlers.Clear();
            components.Clear();
            elementToHandlerLookup.Clear();
            propertyToAttributeHandlerLookup.Clear();
            propertyToElementHandlerLookup.Clear();
            attributeToHandlerLookup.Clear();
            UpdateNamespaces();
        }

        public static void AddComponent(IXmlComponent component)
        {
            components.Add(component);

            foreach (var info in component.GetElementHandlers())
            {
                elementHandlers.Add(info);
                elementToHandlerLookup.SetValueForCompoundKey(info.NameSpace, info.ElementName, info);
                propertyToElementHandlerLookup[info.PropertyName] = info;
            }
            foreach (var info in component.GetAttributeHandlers())
            {
                attributeHandlers.Add(info);
                attributeToHandlerLookup.SetValueForCompoundKey(info.NameSpace, info.AttributeName, info);
                propertyToAttributeHandlerLookup[info.PropertyName] = info;
            }
            UpdateNamespaces();
        }

        /// <summary>
        /// Replaces Namespaces with a new object instead of editing it, so a reference taken
        /// earlier keeps the old mappings.
        /// </summary>
        private static void UpdateNamespaces()
        {
            // enumerate all the non-default namespaces, and give each one a unique prefix
            var prefixedNamespaces = elementHandlers.Select(h => h.NameSpace)
                .Concat(attributeHandlers.Select(h => h.NameSpace))
                .Distinct()
                .Where(ns => ns != DefaultNamespace)
                .Select((ns, i) => new
                        {
                            NameSpace = ns,
                            Prefix    = new string(new[] { (char)('a' + i) })
                        });


            // Example: with handlers in the default namespace and in two others, one of the others
            // gets prefix "a", the second gets "b", and the default namespace is then added with
            // the empty prefix.
            Namespaces = new XmlSerializerNamespaces();
            foreach (var info in prefixedNamespaces)
            {
                Namespaces.Add(info.Prefix, info.NameSpace);
            }
            if (!string.IsNullOrEmpty(DefaultNamespace))
            {
                // note that this last statement can add an empty namespace,
                // which just defines the default namespace: 
                // http://stackoverflow.com/a/1936789/591276
                Namespaces.Add("", DefaultNamespace);
            }
        }

        /// <summary>
        /// Returns null when no handler is registered for that namespace and name;
        /// ResourcesDto.ReadXml logs such an attribute and skips it.
        /// </summary>
        internal static AttributeHandlerInfo GetAttributeHandler(string namespaceUri, string localName)
        {
            AttributeHandlerInfo info;
            if (!attributeToHandlerLookup.TryGetValueForCompoundKey(namespaceUri, localName, out info))
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Returns the registry list itself, so the caller also sees handlers added later.
        /// </summary>
        internal static IEnumerable<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return attributeHandlers;
        }

        /// <summary>
        /// Like GetAttributeHandler, this returns null for a namespace and name pair that has no
        /// handler.
        /// </summary>
        internal static ElementHandlerInfo GetElementHandler(string namespaceUri, string localName)
        {
            ElementHandlerInfo info;
            if (!elementToHandlerLookup.TryGetValueForCompoundKey(namespaceUri, localName, out info))
            {
                return null;
            }
            return info;
        }

        internal static IEnumerable<ElementHandlerInfo> GetElementHandlers()
        {
            return elementHandlers;
        }
    }
}
