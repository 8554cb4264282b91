/*
 * Holds a request with two plain string fields, ServerType and ClientType, read and written by
 * name through a static descriptor table and tag lookup. Both are single UM_STRING values, so a
 * second setField call with the same name overwrites the first rather than adding to a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestServerData : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[2] {
   new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
  };
  /// <summary>
  /// The lookup has two entries keyed by tag, and a duplicate tag would throw while the type
  /// initializes.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public string ServerType;
  public string ClientType;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// No boolean or int fields exist, so both overloads return false.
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
    /// Matching is case-sensitive, and unknown or null names return false. A non-string value
    /// throws InvalidCastException.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("ServerType".Equals(fieldName))
    {
      ServerType = (string) value;
      return true;
    }
    else if ("ClientType".Equals(fieldName))
    {
      ClientType = (string) value;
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
    /// Unknown names throw ArgumentException, while setField returns false for them.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("ServerType".Equals(fieldName))
    {
      return ServerType;
    }
    else if ("ClientType".Equals(fieldName))
    {
      return ClientType;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
