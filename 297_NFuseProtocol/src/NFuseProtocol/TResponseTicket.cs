/*
 * Models a response holding error details, remedy hints and a ticket string, exposed through the
 * name-based field interface. setField(string, Object) matches a name exactly, casts the value and
 * stores it; getObjectField reads it back the same way. All instances share the static descriptors
 * and their tag lookup.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseTicket : BaseXmlMessage, XmlMessage {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public string Ticket;
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    /// <summary>
    /// Neither typed setter has a matching field, so both return false for every name.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Scalar members such as Ticket are overwritten on each call, so the last value set wins.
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
        // Only RemedyHint grows element by element; one string per call is passed to ExtendArray
        // with the array by reference.
        ExtendArray(ref RemedyHint, (string)value);
        return true;
      }
      if ("Ticket" .Equals(fieldName)) {
        Ticket = (string)value;
        return true;
      }
      return false;
    }

    /// <summary>
    /// These getters throw ArgumentException for any name, since no field is boolean, integer or an
    /// integer array.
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
      if ("Ticket" .Equals(fieldName)) {
        return Ticket ;
        
      }
      // Thrown for a null or unrecognised name, whereas setField returns false in the same case.
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

    };
    /// <summary>
    /// Built from the static array by XmlTag; a duplicate tag would make ToDictionary throw on
    /// first use of the type.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
