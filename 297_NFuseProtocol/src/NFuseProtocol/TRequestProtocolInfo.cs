/*
 * Wraps a single ServerAddress structure as a request message. Descriptor-driven XML code fills
 * and reads it by name through setField and getObjectField, using the one-entry descriptor table
 * and its tag lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestProtocolInfo : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[1] {
   new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
  };
  /// <summary>
  /// The lookup holds one entry keyed by that descriptor's tag.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public TServerAddress ServerAddress;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// There are no boolean or int fields, so both overloads return false for any name.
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
    /// Only the exact, case-sensitive name ServerAddress is stored. Other names return false, and a
    /// value of another type throws on the cast.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("ServerAddress".Equals(fieldName))
    {
      ServerAddress = (TServerAddress) value;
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
    /// Unknown names throw ArgumentException here, while setField returns false for them.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("ServerAddress".Equals(fieldName))
    {
      return ServerAddress;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
