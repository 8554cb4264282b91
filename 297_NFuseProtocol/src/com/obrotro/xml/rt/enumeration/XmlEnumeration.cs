namespace com.obrotro.xml.rt.enumeration {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;

    /// <summary>
    /// XmlEnumeration class is a component that allow us to iterate over a set of
    /// XmlElements, see Enumeration in the Java standard API.
    /// XML Buildinglocks package.
    /// </summary>
    public interface XmlEnumeration {
        /// <summary>
        /// Call this before each getNextElement; once it returns false, no further elements are to
        /// be expected.
        /// </summary>
        bool hasMoreElements();

        XmlElement getNextElement();
    }
}
