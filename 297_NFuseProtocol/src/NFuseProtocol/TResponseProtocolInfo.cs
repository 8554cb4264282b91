/*
 * Holds one response message carrying error details, remedy hints and a server address, filled and
 * read by field name rather than by direct member access. A reader stores each value through
 * setField(string, Object), and getObjectField reads it back under the same case-sensitive names.
 * Every instance shares the static descriptor table and its lookup, which list the valid names and
 * their XML kinds.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseProtocolInfo : BaseXmlMessage, XmlMessage {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public TServerAddress ServerAddress;
    /// <summary>
    /// Returns the same static array to every instance, so changing an element would change it for
    /// all messages of this type.
    /// </summary>
    public FieldDescriptor[] Fields {
      get { return fields; }
    }

    public Dictionary<string,FieldDescriptor> FieldLookup {
      get { return fieldLookup; }
    }


    /// <summary>
    /// No field here is boolean or integer, so this overload and the int one reject every name by
    /// returning false.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// A null or unknown name matches no branch and yields false; a value of the wrong runtime type
    /// makes its cast throw InvalidCastException.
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
        // RemedyHint is the only array field, so its value goes to ExtendArray with the array
        // passed by reference instead of being assigned, while scalar fields keep only the last
        // value set.
        ExtendArray(ref RemedyHint, (string)value);
        return true;
      }
      if ("ServerAddress" .Equals(fieldName)) {
        ServerAddress = (TServerAddress)value;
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
      if ("ServerAddress" .Equals(fieldName)) {
        return ServerAddress ;
        
      }
      throw new System.ArgumentException();
    }

    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

    };
    /// <summary>
    /// Keyed by each descriptor's XmlTag; if two descriptors shared a tag, ToDictionary would throw
    /// and the type's static initialization would fail on first use.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
