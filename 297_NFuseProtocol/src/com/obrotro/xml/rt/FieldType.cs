/*
 * Lists the value kinds a field can hold; XmlBuilder switches on this to choose how each field is
 * written, and writes nothing for UM_UNKNOWN or UM_ARRAY_INT.
 */
namespace com.obrotro.xml.rt {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;
    
    public enum FieldType {
        UM_UNKNOWN,
        UM_INT,
        UM_STRING,
        UM_BOOL,
        UM_STRUCT,
        UM_ARRAY_STRUCT,
        UM_ARRAY_STRING,
        UM_ARRAY_INT
    }
}
