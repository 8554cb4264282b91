/*
 * Models a response that holds error details, remedy hints and a list of server data entries,
 * accessed through string field names. setField(string, Object) casts each incoming value to the
 * member's type, and getObjectField returns it under the same name. The static descriptors say
 * which names exist and how each maps to XML, and the lookup indexes them by tag.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseServerData : BaseXmlMessage, XmlMessage {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public TServerData[] ServerData;
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    /// <summary>
    /// Neither the boolean nor the integer overload knows any field, so every call returns false
    /// and changes nothing.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Each name is tested in turn with a case-sensitive Equals; the first match stores the value
    /// and returns true.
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
      if ("ServerData" .Equals(fieldName)) {
        // ServerData is passed by reference so ExtendArray can replace the array, and each call
        // supplies one TServerData element; an incompatible value throws InvalidCastException.
        ExtendArray(ref ServerData, (TServerData)value);
        return true;
      }
      return false;
    }

    public bool getBooleanField(string fieldName) {
        throw new System.ArgumentException();
    }

    public int getIntField(string fieldName) {
        throw new System.ArgumentException();
    }

    /// <summary>
    /// Always throws, since this message has no integer-array field.
    /// </summary>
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
      if ("ServerData" .Equals(fieldName)) {
        return ServerData ;
        
      }
      // Reached for a null or unrecognised name, which getObjectField treats as an error rather
      // than returning null.
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("ServerData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

    };
    /// <summary>
    /// Built once from the static array; a repeated XmlTag would make ToDictionary throw during
    /// type initialization.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
