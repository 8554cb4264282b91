/*
 * Describes a file type as XML: a name, a description, lists of extensions and MIME types, launch
 * parameters and a default flag, each element written in the fixed Order 1 to 6. Most properties
 * have a matching XmlIgnore flag that reports whether the value is non-null, and the serializer
 * reads that flag to decide whether to write the element. Clone builds a new instance from the
 * current field values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class FileTypeDto : ICloneable
    {
        [XmlElement("name", Order = 1)]
        public string Name { get; set; }

        [XmlIgnore]
        public bool NameSpecified
        {
            get { return Name != null; }
        }

        [XmlElement("description", Order = 2)]
        public string Description { get; set; }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get { return Description != null; }
        }

        [XmlArray(ElementName = "fileextensions", IsNullable = true, Order = 3)]
        [XmlArrayItem(ElementName = "fileextension")]
        public List<string> FileExtensions { get; set; }

        [XmlIgnore]
        public bool FileExtensionsSpecified
        {
            get { return FileExtensions != null; }
        }

        [XmlArray(ElementName = "mimetypes", IsNullable = true, Order = 4)]
        [XmlArrayItem(ElementName = "mimetype")]
        public List<string> MimeTypes { get; set; }

        [XmlIgnore]
        public bool MimeTypeSpecified
        {
            get { return MimeTypes != null; }
        }

        [XmlElement("parameters", Order = 5)]
        public string Parameters { get; set; }

        [XmlIgnore]
        public bool ParametersSpecified
        {
            get { return Parameters != null; }
        }

        /// <summary>
        /// IsDefault is nullable so that an unset flag can be told apart from false and left out of
        /// the output.
        /// </summary>
        [XmlElement("isdefault", Order = 6)]
        public bool? IsDefault { get; set; }

        [XmlIgnore]
        public bool IsDefaultSpecified
        {
            get { return IsDefault.HasValue; }
        }

        /// <summary>
        /// Both lists go through CloneList, while the strings and the nullable flag are assigned
        /// directly.
        /// </summary>
        public object Clone()
        {
            return new FileTypeDto
            {
                IsDefault = IsDefault,
                Name = Name,
                Description = Description,
                MimeTypes = this.MimeTypes.CloneList(),
                FileExtensions = FileExtensions.CloneList(),
                Parameters = Parameters
            };
        }
    }
}
