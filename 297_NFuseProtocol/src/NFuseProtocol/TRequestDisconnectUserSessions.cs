/*
 * Holds a request carrying credentials, client name, device id, server and client type lists,
 * session context, tickets and a list of application data sets, read and written by name. The
 * static descriptor table lists each field's tag and kind, and the lookup indexes it by tag.
 * setField(object) and getObjectField move values between descriptor-driven XML code and the
 * public fields. Three fields are repeated: ServerType, ClientType and AppDataSet. For those, each
 * setField call hands one element to BaseXmlMessage.ExtendArray instead of assigning, so a list is
 * built up by calling setField once per element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestDisconnectUserSessions : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  /// <summary>
  /// The UM_ARRAY_* kinds mark the three repeated fields. Each such entry needs a matching
  /// ExtendArray branch in setField, and each plain entry a direct assignment.
  /// </summary>
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[8] {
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
    , 
   new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
  };
  /// <summary>
  /// ToDictionary throws on a duplicate tag during type initialization, so every tag in the table
  /// must be distinct.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public TCredentials Credentials;
  public string ClientName;
  public string DeviceId;
  /// <summary>
  /// The array fields stay null if setField never receives their name, so readers must allow for
  /// null as well as a populated array.
  /// </summary>
  public string[] ServerType;
  public string[] ClientType;
  public TSessionContext SessionContext;
  public TTickets Tickets;
  public TAppDataSet[] AppDataSet;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// No field here is boolean or int, so both overloads return false for every name.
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
    /// Matching is exact and case-sensitive, and unknown or null names return false. A value whose
    /// type does not fit the branch's cast throws InvalidCastException.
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
      // The field is passed by ref so the helper can replace the array. The value must be a single
      // string, not a string array.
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
    else if ("AppDataSet".Equals(fieldName))
    {
      // One TAppDataSet goes in per call; passing a whole TAppDataSet array fails the cast.
      BaseXmlMessage.ExtendArray<TAppDataSet>(ref AppDataSet, (TAppDataSet) value);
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
    /// Array fields come back as the field's own array reference, so changing the result changes
    /// the message. Unknown names throw ArgumentException.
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
    else if ("AppDataSet".Equals(fieldName))
    {
      return AppDataSet;
    }
    else
    {
      throw new ArgumentException();
    }
  }
}
}
