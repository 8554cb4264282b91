/*
 * Carries one response with the most string fields of these messages: a name, a subscription id, a
 * workflow question and its URL, a subscription status with its message, and the usual error
 * members. Callers fill it by name with setField(string, Object), and each matching name casts the
 * value and stores it in the member of that name. RemedyHint is the only member built up element
 * by element through ExtendArray; every other member is overwritten by a later write.
 * getObjectField returns stored values by the same names and throws for others. The static
 * descriptor table and its tag-keyed dictionary are shared by all instances.
 */
using com.obrotro.xml.rt;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
  public sealed class TResponseSubscriptionEvent : BaseXmlMessage, XmlMessage {
    public string InName;
    public string SubscriptionId;
    public string WorkflowQuestion;
    public string WorkflowQuestionURL;
    public string SubscriptionStatus;
    public string SubscriptionStatusMessage;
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
    /// There are no boolean or integer fields, so this overload and the int one reject every name
    /// by returning false.
    /// </summary>
    public bool setField(string fieldName, bool value) {
      return false;
    }

    public bool setField(string fieldName, int value) {
      return false;
    }

    /// <summary>
    /// The ten names are checked one after another in declaration order with case-sensitive Equals,
    /// so a name differing only in case, such as "inname", is rejected with false.
    /// </summary>
    public bool setField(string fieldName, Object value) {
      if ("InName" .Equals(fieldName)) {
        InName = (string)value;
        return true;
      }
      if ("SubscriptionId" .Equals(fieldName)) {
        SubscriptionId = (string)value;
        return true;
      }
      if ("WorkflowQuestion" .Equals(fieldName)) {
        WorkflowQuestion = (string)value;
        return true;
      }
      // WorkflowQuestionURL is a separate field from WorkflowQuestion; the exact-match comparison
      // keeps one name from being taken for the other.
      if ("WorkflowQuestionURL" .Equals(fieldName)) {
        WorkflowQuestionURL = (string)value;
        return true;
      }
      if ("SubscriptionStatus" .Equals(fieldName)) {
        SubscriptionStatus = (string)value;
        return true;
      }
      if ("SubscriptionStatusMessage" .Equals(fieldName)) {
        SubscriptionStatusMessage = (string)value;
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
      // A value that is not a TMPSError makes this cast throw InvalidCastException instead of
      // returning false.
      if ("MPSError" .Equals(fieldName)) {
        MPSError = (TMPSError)value;
        return true;
      }
      if ("RemedyHint" .Equals(fieldName)) {
        // The value is passed to ExtendArray with RemedyHint by reference, so a single string goes
        // in per call rather than a whole array.
        ExtendArray(ref RemedyHint, (string)value);
        return true;
      }
      return false;
    }

    /// <summary>
    /// All three typed getters throw ArgumentException for any name, since every field is a string,
    /// a struct or a string array.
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

    /// <summary>
    /// Walks the same ten names as setField and returns the stored value, which is null for any
    /// member never set.
    /// </summary>
    public Object getObjectField(string fieldName) {
      if ("InName" .Equals(fieldName)) {
        return InName ;
        
      }
      if ("SubscriptionId" .Equals(fieldName)) {
        return SubscriptionId ;
        
      }
      if ("WorkflowQuestion" .Equals(fieldName)) {
        return WorkflowQuestion ;
        
      }
      if ("WorkflowQuestionURL" .Equals(fieldName)) {
        return WorkflowQuestionURL ;
        
      }
      if ("SubscriptionStatus" .Equals(fieldName)) {
        return SubscriptionStatus ;
        
      }
      if ("SubscriptionStatusMessage" .Equals(fieldName)) {
        return SubscriptionStatusMessage ;
        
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
      // A null or unrecognised name ends here with an ArgumentException.
      throw new System.ArgumentException();
    }

    /// <summary>
    /// Of the ten descriptors, eight are plain strings read as text values; MPSError is a struct
    /// and RemedyHint a string array.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{

      new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("SubscriptionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("WorkflowQuestion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("WorkflowQuestionURL", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("SubscriptionStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("SubscriptionStatusMessage", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),

      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),

      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),

    };
    /// <summary>
    /// Keyed by XmlTag; a tag repeated among the ten descriptors would make ToDictionary throw
    /// during static initialization.
    /// </summary>
    private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag) ;

  }
  
}
