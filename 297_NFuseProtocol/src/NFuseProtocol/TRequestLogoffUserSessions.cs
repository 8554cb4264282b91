/*
 * Holds a request carrying credentials, client name, device id, server and client type lists,
 * session context and tickets, read and written by name. The static descriptor table and its tag
 * lookup describe the seven fields. setField(object) stores incoming values and getObjectField
 * returns them. ServerType and ClientType are repeated. Each setField call with either name passes
 * one string to BaseXmlMessage.ExtendArray, while the other fields are simply overwritten by a
 * later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestLogoffUserSessions : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  /// <summary>
  /// The two UM_ARRAY_STRING entries correspond to the ExtendArray branches in setField, so
  /// changing a kind here means changing that branch too.
  /// </summary>
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[7] {
   new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
    , 
   new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("ServerType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
    , 
   new FieldDescriptor("Tickets", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
  };
  /// <summary>
  /// ToDictionary throws on a repeated tag during type initialization, so tags must be distinct.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public TCredentials Credentials;
  public string ClientName;
  public string DeviceId;
  /// <summary>
  /// The list fields stay null when setField never receives their names.
  /// </summary>
  public string[] ServerType;
  public string[] ClientType;
  public TSessionContext SessionContext;
  public TTickets Tickets;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// There are no boolean or int fields, so both overloads reject every name with false.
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
    /// Matching is case-sensitive, and unknown or null names return false. A value that does not
    /// fit the branch's cast throws InvalidCastException.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("Credentials".Equals(fieldName))
    {
      Credentials = (TCredentials) value;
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
    else if ("ServerType".Equals(fieldName))
    {
      // The field is passed by ref so the helper can swap in a different array. The value is one
      // string per call, not a whole array.
      BaseXmlMessage.ExtendArray<string>(ref ServerType, (string) value);
      return true;
    }
    else if ("ClientType".Equals(fieldName))
    {
      BaseXmlMessage.ExtendArray<string>(ref ClientType, (string) value);
      return true;
    }
    else if ("SessionContext".Equals(fieldName))
    {
      SessionContext = (TSessionContext) value;
      return true;
    }
    else if ("Tickets".Equals(fieldName))
    {
      Tickets = (TTickets) value;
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
    /// Arrays are returned as the field's own reference rather than a copy. Unknown names throw
    /// ArgumentException instead of returning false.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("Credentials".Equals(fieldName))
    {
      return Credentials;
    }
    else if ("ClientName".Equals(fieldName))
    {
      return ClientName;
    }
    else if ("DeviceId".Equals(fieldName))
    {
      return DeviceId;
    }
    else if ("ServerType".Equals(fieldName))
    {
      return ServerType;
    }
    else if ("ClientType".Equals(fieldName))
    {
      return ClientType;
    }
    else if ("SessionContext".Equals(fieldName))
    {
      return SessionContext;
    }
    else if ("Tickets".Equals(fieldName))
    {
      return Tickets;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
