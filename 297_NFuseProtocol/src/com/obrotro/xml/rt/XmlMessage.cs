/*
 * Declares the contract a marshallable message meets: it lists its FieldDescriptors and exposes
 * typed getters and setters keyed by field name.
 */
namespace com.obrotro.xml.rt {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;

    /// <summary>The Base XML Messagetype all XML/XSL messages must at least implement.</summary>
    public interface XmlMessage {
        FieldDescriptor[] Fields {get;}

        System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup {get;}

        bool setField(string fieldName, int value);

        bool setField(string fieldName, bool value);

        bool setField(string fieldName, object value);

        int getIntField(string fieldName);

        int[] getIntArrayField(string fieldName);

        bool getBooleanField(string fieldName);

        /// <summary>
        /// XmlBuilder casts this result to string, string[], XmlMessage or XmlMessage[] according
        /// to the field's FieldType.
        /// </summary>
        object getObjectField(string fieldName);
    }
}
