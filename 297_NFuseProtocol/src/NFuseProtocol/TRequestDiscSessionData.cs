/*
 * Holds a request message with four fields, Scope, ClientName, DeviceId and Credentials, and lets
 * descriptor-driven XML code fill and read them by name. The static descriptor table gives each
 * field's tag and kind, and the lookup indexes that table by tag. setField(object) and
 * getObjectField then move values in and out by matching the same names. Scope and Credentials are
 * nested structures, while the two strings come from element text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestDiscSessionData : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  /// <summary>
  /// One array is shared by every instance, because Fields returns this static table and never a
  /// copy.
  /// </summary>
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[4] {
   new FieldDescriptor("Scope", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
    , 
   new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
  };
  /// <summary>
  /// This is built once per type from the table. ToDictionary throws on a repeated key, which would
  /// fail type initialization, so each tag must stay unique.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public TScope Scope;
  public string ClientName;
  public string DeviceId;
  public TCredentials Credentials;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// No field here is boolean or int, so both of these setters reject every name with false
    /// rather than throwing.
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
    /// Names are compared case-sensitively, and a null or unknown name returns false. A value of
    /// the wrong type makes the cast throw InvalidCastException, while a null value is stored as
    /// null.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("Scope".Equals(fieldName))
    {
      Scope = (TScope) value;
      return true;
    }
    else if ("ClientName".Equals(fieldName))
    {
      ClientName = (string) value;
      return true;
    }
    else if ("DeviceId".Equals(fieldName))
    {
      DeviceId = (string) value;
      return true;
    }
    else if ("Credentials".Equals(fieldName))
    {
      Credentials = (TCredentials) value;
      return true;
    }
    else
    {
      return false;
    }
  }
  
    /// <summary>
    /// The boolean, int and int-array getters always throw, since the message has no field of those
    /// kinds.
    /// </summary>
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
    /// An unknown name throws ArgumentException here, whereas setField returns false for the same
    /// name.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("Scope".Equals(fieldName))
    {
      return Scope;
    }
    else if ("ClientName".Equals(fieldName))
    {
      return ClientName;
    }
    else if ("DeviceId".Equals(fieldName))
    {
      return DeviceId;
    }
    else if ("Credentials".Equals(fieldName))
    {
      return Credentials;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
