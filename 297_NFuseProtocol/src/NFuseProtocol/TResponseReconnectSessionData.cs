/*
 * Represents a response carrying error details, remedy hints, a list of application data sets and
 * a CRC string, exposed through a name-based field interface. Incoming values are routed by exact
 * name into typed members, with two array fields built up one element at a time. getObjectField
 * returns whatever was stored under a name, or throws for a name it does not know. The descriptor
 * array and its dictionary are static and shared by every instance.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseReconnectSessionData : BaseXmlMessage, XmlMessage {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public TAppDataSet[] AppDataSet;
    public string CRC;
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Names are compared case-sensitively with string.Equals, and a null name falls through every
    /// test to the final false.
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
      if ("AppDataSet" .Equals(fieldName)) {
        // Like RemedyHint, AppDataSet is handed to ExtendArray by reference, so each call passes
        // one TAppDataSet element rather than a whole array; a value of any other type fails the
        // cast first.
        ExtendArray(ref AppDataSet, (TAppDataSet)value);
        return true;
      }
      if ("CRC" .Equals(fieldName)) {
        CRC = (string)value;
        return true;
      }
      return false;
    }

    /// <summary>
    /// All three typed getters throw ArgumentException for every name, because no field has a
    /// boolean, integer or integer-array type.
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
      if ("AppDataSet" .Equals(fieldName)) {
        return AppDataSet ;
        
      }
      if ("CRC" .Equals(fieldName)) {
        return CRC ;
        
      }
      // An unknown name throws here, while setField reports the same case by returning false.
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("CRC", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

    };
    /// <summary>
    /// A duplicate XmlTag among the descriptors would make ToDictionary throw while the class
    /// initializes.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
