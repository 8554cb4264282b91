/*
 * Tells where a field's value goes in XML. XmlBuilder treats UM_ATTRIBUTE and
 * UM_CURRENT_ELEMENT_VALUE specially and writes every other value as a child element.
 */
namespace com.obrotro.xml.rt {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;

    public enum XmlType {
        UM_ELEMENT_NAME = 0,
        UM_TEXT_VALUE = 1,
        UM_CURRENT_ELEMENT_NAME = 2,
        UM_ATTRIBUTE = 3,
        UM_CURRENT_ELEMENT_VALUE = 4
    }
}
