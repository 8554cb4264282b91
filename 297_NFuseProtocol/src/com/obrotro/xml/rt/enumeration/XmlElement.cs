namespace com.obrotro.xml.rt.enumeration {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;

    /// <summary>
    /// This interface represents an XML Element, see
    /// http://www.w3.org/TR/DOM-Level-2-Core/idl-definitions.html
    /// XML Buildinglocks package.
    /// </summary>
    public interface XmlElement {
        /// <summary>
        /// Check the matching is... test before calling a typed value accessor such as intValue.
        /// </summary>
        string getTag();

        bool isEmpty();

        bool isString();

        string stringValue();

        bool isInt();

        int intValue();

        bool isBool();

        bool boolValue();

        /// <summary>
        /// When this is true, the element's children are walked with getEnumeration.
        /// </summary>
        bool isCollection();

        XmlEnumeration getEnumeration();
    }
}
