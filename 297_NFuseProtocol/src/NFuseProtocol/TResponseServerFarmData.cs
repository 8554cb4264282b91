/*
 * Represents a response with error details, remedy hints and a list of server farm data entries,
 * readable and writable only by field name. Writes cast the supplied object to the member's
 * declared type, and array members go through ExtendArray one element per call. getObjectField
 * mirrors the write names exactly and throws on any other. Every instance shares the same static
 * descriptors and tag lookup.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseServerFarmData : BaseXmlMessage, XmlMessage {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public TServerFarmData[] ServerFarmData;
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    /// <summary>
    /// There are no boolean fields, so every name is refused with false; the int overload below
    /// behaves the same way.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Returns true only for one of the five declared names; anything else, including null, returns
    /// false with no change.
    /// </summary>
    public bool setField(string fieldName, Object value) {
      if ("ErrorId" .Equals(fieldName)) {
        ErrorId = (string)value;
        return true;
      }
      if ("BrowserError" .Equals(fieldName)) {
        BrowserError = (string)value;
        return true;
      }
      if ("MPSError" .Equals(fieldName)) {
        MPSError = (TMPSError)value;
        return true;
      }
      if ("RemedyHint" .Equals(fieldName)) {
        ExtendArray(ref RemedyHint, (string)value);
        return true;
      }
      if ("ServerFarmData" .Equals(fieldName)) {
        // ServerFarmData takes one TServerFarmData per call, and ExtendArray gets the array by
        // reference so it may substitute a new array.
        ExtendArray(ref ServerFarmData, (TServerFarmData)value);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each typed getter throws ArgumentException regardless of the name, because every field here
    /// is a string, struct or array.
    /// </summary>
    public bool getBooleanField(string fieldName) {
        throw new System.ArgumentException();
    }

    public int getIntField(string fieldName) {
        throw new System.ArgumentException();
    }

    public int[] getIntArrayField(string fieldName) {
        throw new System.ArgumentException();
    }

    public Object getObjectField(string fieldName) {
      if ("ErrorId" .Equals(fieldName)) {
        return ErrorId ;
        
      }
      if ("BrowserError" .Equals(fieldName)) {
        return BrowserError ;
        
      }
      if ("MPSError" .Equals(fieldName)) {
        return MPSError ;
        
      }
      if ("RemedyHint" .Equals(fieldName)) {
        return RemedyHint ;
        
      }
      if ("ServerFarmData" .Equals(fieldName)) {
        return ServerFarmData ;
        
      }
      // Unlike setField, an unknown name is an error here and throws instead of returning a flag.
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("ServerFarmData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

    };
    /// <summary>
    /// Indexed by XmlTag; should two descriptors share a tag, ToDictionary would throw and make the
    /// type unusable from its first access.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
