namespace com.obrotro.xml.rt {
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  /// <summary>
  /// Base of the protocol marshallers. A subclass names its document, its DTD and every element
  /// that is a message type; element "X" of the document is read into type "TX" of the
  /// subclass's own namespace, the reverse of the tag naming in XmlBuilder.
  /// </summary>
  public abstract class XmlMarshall {
    private readonly int? sendVersionMajor;
    private readonly int? sendVersionMinor;
    private Exception lastParserException;

    protected XmlMarshall() {
    }

    protected XmlMarshall(int sendVersionMajor, int sendVersionMinor) {
      this.sendVersionMajor = sendVersionMajor;
      this.sendVersionMinor = sendVersionMinor;
    }

    public abstract string getDTDName();

    public abstract string getDocumentName();

    public abstract string[] getXmlTags();

    public string MarshallMessageUTF8(XmlMessage message) {
      return new XmlBuilder(this, sendVersionMajor, sendVersionMinor).MarshallMessageUtf8(message);
    }

    public XmlMessage ParseXmlBytes(byte[] xml) {
      return ParseXmlStream(new MemoryStream(xml, false));
    }

    /// <summary>
    /// Returns the first message of the document, or null when the document is not this
    /// protocol's or cannot be read; in the second case GetLastParserException tells why.
    /// </summary>
    public XmlMessage ParseXmlStream(Stream stream) {
      lastParserException = null;
      try {
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        XDocument document;
        using (XmlReader reader = XmlReader.Create(stream, settings)) {
          document = XDocument.Load(reader);
        }
        if (document.Root == null || document.Root.Name.LocalName != getDocumentName()) {
          return null;
        }
        XElement message = document.Root.Elements().FirstOrDefault();
        return message == null ? null : ParseMessage(message);
      } catch (Exception e) {
        lastParserException = e;
        return null;
      }
    }

    public Exception GetLastParserException() {
      return lastParserException;
    }

    private XmlMessage ParseMessage(XElement element) {
      string tag = element.Name.LocalName;
      if (!getXmlTags().Contains(tag)) {
        return null;
      }
      Type type = GetType().Assembly.GetType(GetType().Namespace + ".T" + tag);
      if (type == null) {
        return null;
      }
      XmlMessage message = (XmlMessage)Activator.CreateInstance(type);
      foreach (FieldDescriptor field in message.Fields) {
        if (field.XmlType == XmlType.UM_ATTRIBUTE) {
          XAttribute attribute = element.Attribute(field.XmlTag);
          if (attribute != null) {
            SetValue(message, field, attribute.Value);
          }
        } else if (field.XmlType == XmlType.UM_CURRENT_ELEMENT_VALUE) {
          SetValue(message, field, element.Value);
        }
      }
      // Child elements that the message type does not know are skipped.
      foreach (XElement child in element.Elements()) {
        FieldDescriptor field;
        if (!message.FieldLookup.TryGetValue(child.Name.LocalName, out field) || field.XmlType == XmlType.UM_ATTRIBUTE) {
          continue;
        }
        if (field.FieldType == FieldType.UM_STRUCT || field.FieldType == FieldType.UM_ARRAY_STRUCT) {
          XmlMessage value = ParseMessage(child);
          if (value != null) {
            message.setField(field.XmlTag, value);
          }
        } else {
          SetValue(message, field, child.Value);
        }
      }
      return message;
    }

    private static void SetValue(XmlMessage message, FieldDescriptor field, string text) {
      switch (field.FieldType) {
        case FieldType.UM_INT:
        case FieldType.UM_ARRAY_INT:
          message.setField(field.XmlTag, int.Parse(text.Trim()));
          break;
        case FieldType.UM_BOOL:
          message.setField(field.XmlTag, "true".Equals(text.Trim(), StringComparison.OrdinalIgnoreCase));
          break;
        default:
          message.setField(field.XmlTag, text);
          break;
      }
    }
  }
}
