namespace com.obrotro.xml.rt.enumeration.impl {
    using System.Collections.Generic;
    using com.obrotro.xml.rt.enumeration;

    /// <summary>
    /// One field of a message seen as an XmlElement: a string, int or bool value, or a collection
    /// whose elements are walked on demand.
    /// </summary>
    internal class XMessageElement : XmlElement {
        private readonly string tag;
        private readonly object value;
        private readonly IEnumerable<XmlElement> children;

        internal XMessageElement(string tag, object value, IEnumerable<XmlElement> children) {
            this.tag = tag;
            this.value = value;
            this.children = children;
        }

        public string getTag() { return tag; }

        public bool isEmpty() { return children == null && (value == null || value as string == ""); }

        public bool isString() { return value is string; }

        public string stringValue() { return (string)value; }

        public bool isInt() { return value is int; }

        public int intValue() { return (int)value; }

        public bool isBool() { return value is bool; }

        public bool boolValue() { return (bool)value; }

        public bool isCollection() { return children != null; }

        public XmlEnumeration getEnumeration() { return new XMessageEnumeration(children); }
    }
}
