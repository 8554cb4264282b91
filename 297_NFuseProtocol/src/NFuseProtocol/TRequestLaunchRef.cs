/*
 * Holds a request message with four strings, two nested structures and one integer, TimetoLive,
 * read and written by name through a static descriptor table and its tag lookup. The setter
 * overload must match the field's kind. TimetoLive is handled only by the int setter and
 * getIntField. The other six fields are handled only by the object setter and getObjectField. A
 * value sent through the wrong overload is refused with false on set, or ArgumentException on get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
public sealed class TRequestLaunchRef : BaseXmlMessage, com.obrotro.xml.rt.XmlMessage
{
  /// <summary>
  /// TimetoLive is the only UM_INT entry, which is why it alone has branches in the int setter and
  /// getIntField.
  /// </summary>
  private static readonly FieldDescriptor[] fields = new FieldDescriptor[7] {
   new FieldDescriptor("LaunchRefType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("SessionSharingKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    , 
   new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
    , 
   new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
    , 
   new FieldDescriptor("TimetoLive", FieldType.UM_INT, XmlType.UM_TEXT_VALUE)
  };
  /// <summary>
  /// A duplicate tag makes ToDictionary throw while the type initializes, so tags must stay unique.
  /// </summary>
  private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary<FieldDescriptor, string>(field => field.XmlTag);
  public string LaunchRefType;
  public string TicketTag;
  public string DeviceId;
  public string SessionSharingKey;
  public TSessionContext SessionContext;
  public TCredentials Credentials;
  /// <summary>
  /// This is 0 until an int value is set, and 0 cannot be told apart from an explicit zero.
  /// </summary>
  public int TimetoLive;
  public FieldDescriptor[] Fields { get { return fields; } }
  public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }
  
    /// <summary>
    /// No boolean field exists, so every name returns false.
    /// </summary>
    public bool setField(string fieldName, bool value)
  {
    return false;
  }
  
    /// <summary>
    /// Only the exact name TimetoLive is accepted; any other name, including the string and
    /// structure fields, returns false.
    /// </summary>
    public bool setField(string fieldName, int value)
  {
    if ("TimetoLive".Equals(fieldName))
    {
      TimetoLive = value;
      return true;
    }
    else
    {
      return false;
    }
  }
  
    /// <summary>
    /// TimetoLive has no branch here, so a boxed int under that name returns false and leaves the
    /// field unchanged. A value of the wrong type for a listed name throws InvalidCastException.
    /// </summary>
    public bool setField(string fieldName, object value)
  {
    if ("LaunchRefType".Equals(fieldName))
    {
      LaunchRefType = (string) value;
      return true;
    }
    else if ("TicketTag".Equals(fieldName))
    {
      TicketTag = (string) value;
      return true;
    }
    else if ("DeviceId".Equals(fieldName))
    {
      DeviceId = (string) value;
      return true;
    }
    else if ("SessionSharingKey".Equals(fieldName))
    {
      SessionSharingKey = (string) value;
      return true;
    }
    else if ("SessionContext".Equals(fieldName))
    {
      SessionContext = (TSessionContext) value;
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
  
    public bool getBooleanField(string fieldName)
  {
    throw new ArgumentException();
  }
  
    /// <summary>
    /// This reads TimetoLive without boxing, and every other name throws ArgumentException.
    /// </summary>
    public int getIntField(string fieldName)
  {
    if ("TimetoLive".Equals(fieldName))
    {
      return TimetoLive;
    }
    else
    {
      throw new ArgumentException();
    }
  }
  
    public int[] getIntArrayField(string fieldName)
  {
    throw new ArgumentException();
  }
  
    /// <summary>
    /// TimetoLive is not matched here, so asking for it through this getter throws
    /// ArgumentException; use getIntField instead.
    /// </summary>
    public object getObjectField(string fieldName)
  {
    if ("LaunchRefType".Equals(fieldName))
    {
      return LaunchRefType;
    }
    else if ("TicketTag".Equals(fieldName))
    {
      return TicketTag;
    }
    else if ("DeviceId".Equals(fieldName))
    {
      return DeviceId;
    }
    else if ("SessionSharingKey".Equals(fieldName))
    {
      return SessionSharingKey;
    }
    else if ("SessionContext".Equals(fieldName))
    {
      return SessionContext;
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
