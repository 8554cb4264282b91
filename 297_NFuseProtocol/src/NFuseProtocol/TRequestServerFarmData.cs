/*
 * Holds a request message with a single string field, Nil. That field is described by a one-entry
 * descriptor table and set or read by name through setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestServerFarmData : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[1] {
   new FieldDescriptor("Nil", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
  };
  /// <summary>
  /// The lookup holds one entry keyed by that descriptor's tag.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public string Nil;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// No boolean or int fields exist, so both overloads return false for any name.
    /// </summary>
    public bool setField(string fieldName, bool value)
  {
    return false;
  }
  
    public bool setField(string fieldName, int value)
  {
    return false;
  }
  
    /// <summary>
    /// Only the exact, case-sensitive name Nil is stored. Other names return false, and a
    /// non-string value throws InvalidCastException.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("Nil".Equals(fieldName))
    {
      Nil = (string) value;
      return true;
    }
    else
    {
      return false;
    }
  }
  
    public bool getBooleanField(string fieldName)
  {
    throw new ArgumentException();
  }
  
    public int getIntField(string fieldName)
  {
    throw new ArgumentException();
  }
  
    public int[] getIntArrayField(string fieldName)
  {
    throw new ArgumentException();
  }
  
    /// <summary>
    /// Any name other than Nil throws ArgumentException, in contrast to setField's false.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("Nil".Equals(fieldName))
    {
      return Nil;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
