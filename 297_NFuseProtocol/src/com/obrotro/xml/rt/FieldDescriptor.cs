/*
 * Describes one message field by its XML tag, value type and XML placement, all fixed once
 * constructed.
 */
using System;
namespace com.obrotro.xml.rt
{
	public class FieldDescriptor
	{
		public FieldType FieldType { get; private set; }
		public XmlType XmlType { get; private set; }
		public String XmlTag { get; private set; }

		public FieldDescriptor(String xmlTag, FieldType fieldType, XmlType xmlType)
		{
			XmlTag = xmlTag;
			FieldType = fieldType;
			XmlType = xmlType;
		}
	}
}
