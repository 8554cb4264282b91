/*
 * Turns a tree of XmlMessage objects into indented XML text. MarshallMessageUtf8 starts a fresh
 * buffer and calls MarshallMessageInternal. For the top-level message, that method first writes
 * the XML declaration, the DOCTYPE and a document root element whose name and DTD come from the
 * marshaller. It then writes the message element with its attributes first, followed by either one
 * text value or its child elements, and recurses for struct fields. The output buffer and the
 * indent counter are instance fields shared by all the Output helpers, so each call to
 * MarshallMessageUtf8 replaces what an earlier call built.
 */
namespace com.obrotro.xml.rt {
  using System;
  using com.obrotro.xml.rt;
  using com.obrotro.xml.rt.enumeration;
  using com.obrotro.xml.rt.enumeration.impl;
  
  /// <summary>This class marshalls XML messages into XML documents
  ///</summary>
  public class XmlBuilder {
    public XmlBuilder(XmlMarshall marshaller, System.Nullable<int> sendVersionMajor, System.Nullable<int> sendVersionMinor) {
      this.marshaller = marshaller;
      // A missing major version falls back to 1, and a missing minor version is left out with no
      // dot: (null, null) gives "1", (2, 5) gives "2.5", (3, null) gives "3".
      this.versionString = ((sendVersionMajor??DefaultMajorVersion)) + ((!object.ReferenceEquals(sendVersionMinor, null)) ? "." + sendVersionMinor : "");
    }
    private const int DefaultMajorVersion = 1;
    private const string Newline = "\n";
    private readonly XmlMarshall marshaller;
    private readonly string versionString;
    private System.Text.StringBuilder result;
    /// <summary>
    /// Current indentation in spaces, raised by 4 for each nesting level while child elements are
    /// written.
    /// </summary>
    private int domLevel;
    
    public string MarshallMessageUtf8(XmlMessage obj) {
      result = new System.Text.StringBuilder(1024);
      MarshallMessageInternal(obj, null);
      return result.ToString();
    }
    
    /// <summary>
    /// A null parent marks the top-level call, which alone writes the document header and the
    /// closing root tag.
    /// </summary>
    private void MarshallMessageInternal(XmlMessage obj, object parent) {
      string messageType = GetTagName(obj);
      if (parent == null) {
        // The top-level message sits 4 spaces in, one level below the unindented document root
        // element.
        domLevel = 4;
        OutputDtd();
        OutputDocStart();
      }
      // for pretty printing
      OutputIndent(domLevel);
      result.Append('<');
      result.Append(messageType);
      FieldDescriptor[] fields = obj.Fields;
      bool isMessageValue = false;
      
      // Attributes must be appended before the '>' below closes the start tag, so they get their
      // own pass.
      foreach (FieldDescriptor field in fields) {
        if (field.XmlType == XmlType.UM_ATTRIBUTE) {
          OutputAttributeIfPresent(obj, field);
        }
      }
      
      // close the opening tag
      result.Append('>');
      
      // A current-element-value field is written without a tag, so its value becomes the text of
      // this element on the same line as the start tag.
      foreach (FieldDescriptor field in fields) {
        if (field.XmlType == XmlType.UM_CURRENT_ELEMENT_VALUE) {
          isMessageValue = true;
          // if there is at least one UM_CURRENT_ELEMENT_VALUE field, there can only be an UM_CURRENT_ELEMENT_VALUE field
          OutputFieldIfPresent(obj, field);
        }
      }
      
      if (isMessageValue) {
        // A text-only element is closed on its own line with no indent or newline before the end
        // tag, e.g. <Name>abc</Name>.
        OutputMessageEnd(messageType, 0);
      } else {
        result.Append(Newline);
        domLevel += 4;
        
        // Every field is passed here, but OutputFieldIfPresent skips attributes, so only the child
        // elements are written at the deeper indent.
        foreach (FieldDescriptor field in fields) {
          OutputFieldIfPresent(obj, field);
        }
        
        // Restoring the level before writing the end tag lines it up with the start tag and keeps
        // sibling and parent indentation correct after recursion.
        domLevel -= 4;
        OutputMessageEnd(messageType, domLevel);
      }
      
      if (parent == null) {
        OutputDocEnd();
      }
    }

    private static string GetTagName(XmlMessage obj) {
      return GetTagName(obj.GetType());
    }

    /// <summary>
    /// Removes one leading uppercase 'T' by ordinal comparison, so a type named TRequest gives the
    /// tag "Request" while Request stays "Request".
    /// </summary>
    private static string GetTagName(System.Type type) {
      string tagName = type.Name;
      
      if (tagName.StartsWith("T", StringComparison.Ordinal)) {
        tagName = tagName.Substring(1);
      }
      
      return tagName;
    }

    /// <summary>
    /// The value is always fetched by field.XmlTag, even when the output tag is cleared below. Null
    /// strings, structs and array entries are skipped. Any exception, such as a failed cast, is
    /// traced and swallowed so the remaining fields are still written.
    /// </summary>
    private void OutputFieldIfPresent(XmlMessage obj, FieldDescriptor field) {
      if (field.XmlType == XmlType.UM_ATTRIBUTE) {
        return;
      }
      
      try {
        string xmlTag = field.XmlTag;
        
        if (field.XmlType == XmlType.UM_CURRENT_ELEMENT_VALUE) {
          // With a null tag, the Output helpers write only the bare value, with no indent, tags or
          // newline.
          xmlTag = null;
        }
        
        switch (field.FieldType) {
          case FieldType.UM_BOOL:
            // Bool and int fields have no null state, so they are always written. String and
            // object fields are written only when they are non-null.
            OutputBoolean(xmlTag, obj.getBooleanField(field.XmlTag));
            break;
          case FieldType.UM_INT:
            OutputInt(xmlTag, obj.getIntField(field.XmlTag));
            break;
          case FieldType.UM_STRING:
            string strValue = (string)obj.getObjectField(field.XmlTag);
            
            if (strValue != null) {
              OutputString(xmlTag, strValue);
            }
            break;
          case FieldType.UM_ARRAY_STRING:
            string[] arrayString = (string[])obj.getObjectField(field.XmlTag);
            
            if (arrayString != null) {
              // Each non-null entry becomes its own element, repeated under the same tag at the
              // same indent.
              foreach (string sVal in arrayString) {
                if (sVal != null) {
                  OutputString(xmlTag, sVal);
                }
              }
            }
            break;
          case FieldType.UM_STRUCT:
            XmlMessage xmlStructValue = (XmlMessage)obj.getObjectField(field.XmlTag);
            
            if (xmlStructValue != null) {
              // A nested struct is written as an element named after its own type, not after
              // field.XmlTag, and is indented from the current domLevel.
              MarshallMessageInternal(xmlStructValue, obj);
            }
            break;
          case FieldType.UM_ARRAY_STRUCT:
            XmlMessage[] arrayXmlMessage = (XmlMessage[])obj.getObjectField(field.XmlTag);
            
            if (arrayXmlMessage != null) {
              foreach (XmlMessage structValue in arrayXmlMessage) {
                if (structValue != null) {
                  MarshallMessageInternal(structValue, obj);
                }
              }
            }
            break;
        }
      } catch (System.Exception ex) {
        System.Diagnostics.Trace.TraceInformation("Ignoring error while writing xml message: {0}", ex);
      }
    }

    /// <summary>
    /// Only bool, int and string fields can become attributes; other field types produce nothing
    /// here.
    /// </summary>
    private void OutputAttributeIfPresent(XmlMessage obj, FieldDescriptor field) {
      if (field.XmlType != XmlType.UM_ATTRIBUTE) {
        return;
      }
      
      string attributeTag = field.XmlTag;
      
      try {
        switch (field.FieldType) {
          case FieldType.UM_BOOL:
            bool boolValue = obj.getBooleanField(attributeTag);
            OutputAttributeValue(attributeTag, GetBoolString(boolValue));
            break;
          case FieldType.UM_INT:
            int intValue = obj.getIntField(attributeTag);
            OutputAttributeValue(attributeTag, intValue.ToString());
            break;
          case FieldType.UM_STRING:
            string strValue = (string)obj.getObjectField(attributeTag);
            
            if (strValue != null) {
              OutputAttributeValue(attributeTag, strValue);
            }
            break;
        }
      } catch (System.Exception ex) {
        System.Diagnostics.Trace.TraceInformation("Ignoring error writing attribute with tag '{0}': {1}", attributeTag, ex);
      }
    }

    private void OutputIndent(int level) {
      for (int i = 0; i < level; i++) {
        result.Append(' ');
      }
    }

    /// <summary>
    /// Writes ` name="value"`. The leading space separates it from the tag name or the previous
    /// attribute, and the value is escaped so quotes cannot end it early.
    /// </summary>
    private void OutputAttributeValue(string attributeName, string attributeValue) {
      result.Append(' ');
      result.Append(attributeName);
      result.Append("=\"");
      OutputEscapedString(attributeValue);
      result.Append('"');
    }

    private static string GetBoolString(bool value) {
      return (value) ? "true" : "false";
    }

    /// <summary>
    /// The declaration names UTF-8, but this returns a .NET string, so whatever turns it into bytes
    /// must use UTF-8 to match.
    /// </summary>
    private void OutputDtd() {
      result.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      result.Append(Newline);
      result.Append("<!DOCTYPE ");
      result.Append(marshaller.getDocumentName());
      result.Append(" SYSTEM \"");
      result.Append(marshaller.getDTDName());
      result.Append("\">");
      result.Append(Newline);
    }

    /// <summary>
    /// Writes the root element with the version attribute built in the constructor, e.g.
    /// version="1.2", without indentation.
    /// </summary>
    private void OutputDocStart() {
      result.Append('<');
      result.Append(marshaller.getDocumentName());
      OutputAttributeValue("version", versionString);
      result.Append('>');
      result.Append(Newline);
    }

    private void OutputDocEnd() {
      OutputEndElement(marshaller.getDocumentName());
      result.Append(Newline);
    }

    private void OutputMessageEnd(string messageType, int level) {
      OutputIndent(level);
      OutputEndElement(messageType);
      result.Append(Newline);
    }

    /// <summary>
    /// Replaces the five XML special characters with entities and copies all other characters
    /// unchanged, e.g. a&lt;b&amp;"c" becomes a&amp;lt;b&amp;amp;&amp;quot;c&amp;quot;. The same
    /// routine serves attribute values and element text.
    /// </summary>
    private void OutputEscapedString(string value) {
      char cValue;
      
      foreach (char cValue_loopVariable in value) {
        cValue = cValue_loopVariable;
        switch (cValue) {
          case '&':
            result.Append("&amp;");
            break;
          case '<':
            result.Append("&lt;");
            break;
          case '>':
            result.Append("&gt;");
            break;
          case '\'':
            result.Append("&apos;");
            break;
          case '"':
            result.Append("&quot;");
            break;
          default:
            result.Append(cValue);
            break;
        }
      }
    }

    /// <summary>
    /// With a tag, writes an indented element on its own line. With a null tag, writes only the
    /// escaped text inline, which is how current-element values are produced.
    /// </summary>
    private void OutputString(string xmlTag, string value) {
      if (xmlTag != null) {
        OutputIndent(domLevel);
        OutputStartElement(xmlTag);
      }
      
      OutputEscapedString(value);
      
      if (xmlTag != null) {
        OutputEndElement(xmlTag);
        result.Append(Newline);
      }
    }

    private void OutputBoolean(string xmlTag, bool value) {
      string strVal = GetBoolString(value);
      
      if (xmlTag != null) {
        OutputIndent(domLevel);
        OutputStartElement(xmlTag);
      }
      
      result.Append(strVal);
      
      if (xmlTag != null) {
        OutputEndElement(xmlTag);
        result.Append(Newline);
      }
    }

    private void OutputInt(string xmlTag, int value) {
      if (xmlTag != null) {
        OutputIndent(domLevel);
        OutputStartElement(xmlTag);
      }
      
      // Unlike strings, numbers and booleans need no escaping.
      result.Append(value);
      
      if (xmlTag != null) {
        OutputEndElement(xmlTag);
        result.Append(Newline);
      }
    }

    private void OutputEndElement(string xmlTag) {
      result.Append("</");
      result.Append(xmlTag);
      result.Append('>');
    }

    private void OutputStartElement(string xmlTag) {
      result.Append('<');
      result.Append(xmlTag);
      result.Append('>');
    }
  }
}
