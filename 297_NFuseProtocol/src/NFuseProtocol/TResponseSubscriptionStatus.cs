/*
 * Represents a response listing TStatus entries alongside error details and remedy hints, read and
 * written through string field names. Status and RemedyHint are the two array members and grow
 * through ExtendArray one element per setField call. The other members keep only their most recent
 * value. The static descriptor table and its tag lookup are shared across all instances.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseSubscriptionStatus : BaseXmlMessage, XmlMessage {
    public TStatus[] Status;
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    /// <summary>
    /// No field is boolean or integer, so both typed overloads answer false for every name.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    public bool setField(string fieldName, Object value) {
      // Status is tested first; each incoming value must be a single TStatus, and ExtendArray
      // receives the array by reference so it can swap in a new one.
      if ("Status" .Equals(fieldName)) {
        ExtendArray(ref Status, (TStatus)value);
        return true;
      }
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
      // A null or unknown name reaches here and leaves the object unchanged.
      return false;
    }

    public bool getBooleanField(string fieldName) {
        throw new System.ArgumentException();
    }

    public int getIntField(string fieldName) {
        throw new System.ArgumentException();
    }

    /// <summary>
    /// Always throws, because none of the fields is an integer array.
    /// </summary>
    public int[] getIntArrayField(string fieldName) {
        throw new System.ArgumentException();
    }

    public Object getObjectField(string fieldName) {
      if ("Status" .Equals(fieldName)) {
        return Status ;
        
      }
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
      // Unknown names throw, so callers probing for a field should use FieldLookup rather than
      // catching this.
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("Status", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

    };
    /// <summary>
    /// A duplicate XmlTag would make ToDictionary throw and break the type's static initialization.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
