using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// Root "framework" in the 2-0 namespace. The multi-tenant subclass shares this root and adds
    /// only the tenants element, so both can read the same file layout.
    /// </summary>
    [XmlRoot(
        ElementName=RootElement,
        Namespace=FrameworkDTO.Namespace)]
    public class FrameworkDTO
    {
        // Namespaces
        public const string Namespace = "http://obrotro.com/delivery-services/2-0/framework/";

        // Elements and attribute names.

        /// <summary>
        /// Name of the root element - "framework"
        /// </summary>
        public const string RootElement = "framework";

        /// <summary>
        /// Root element for the framework properties - "properties"
        /// </summary>
        public const string FrameworkPropertiesElement = "properties";

        /// <summary>
        /// Element for a property - "property"
        /// </summary>
        public const string FrameworkPropertyElement = "property";

        /// <summary>
        /// Root element for replicated folders
        /// </summary>
        public const string ReplicatedFoldersElement = "replicatedFolders";

        /// <summary>
        /// Element for a replicated folder
        /// </summary>
        public const string ReplicatedFolderElement = "replicatedFolder";

        /// <summary>
        /// Root element for the feature classes and instances - "features"
        /// </summary>
        public const string FeaturesElement = "features";

        // DTO instances.

        /// <summary>
        /// Framework properties
        /// </summary>
        [XmlArrayItem(ElementName = FrameworkPropertyElement)]
        [XmlArray(ElementName = FrameworkPropertiesElement)] 
        public List<FrameworkPropertyDTO> FrameworkProperties { get; set; }

        /// <summary>
        /// Collection of replicated folder names
        /// </summary>
        [XmlArrayItem(ElementName = ReplicatedFolderElement)]
        [XmlArray(ElementName = ReplicatedFoldersElement)]
        public List<string> ReplicatedFolders { get; set; } 

        /// <summary>
        /// Classes and instances.
        /// </summary>
        [XmlElement(ElementName = FeaturesElement, IsNullable = true)]
        public FeaturesDTO Features { get; set; }

        /// <summary>
        /// Encoding to use during serialization and deserialization.
        /// </summary>
        public static Encoding Encoding = Encoding.UTF8;
        /// <summary>
        /// Building an XmlSerializer is costly, so one static instance is shared. Instances of
        /// XmlSerializer are thread-safe for Serialize and Deserialize.
        /// </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkDTO),
                                                                                      Namespace);

        /// <summary>
        /// Read into a <see cref="FrameworkDTO"/> instance from a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream to read from.
        /// </param>
        /// <returns>The resulting FrameworkDTO.</returns>
        public static FrameworkDTO Read(Stream stream)
        {
            try
            {
                // Whitespace nodes are dropped so the indented output of Write reads back without
                // stray text nodes.
                var reader = new XmlTextReader(stream) {WhitespaceHandling = WhitespaceHandling.None};
                // The cast gives null rather than throwing if the root deserializes to another
                // type. Validation is skipped in that case.
                var dto = FrameworkSerializer.Deserialize(reader) as FrameworkDTO;
                if (dto != null)
                {
                    // Requires the features element. A file without it makes dto.Features null
                    // and is reported through the catch below as a read error.
                    if (dto.Features == null)
                    {
                        throw new InvalidOperationException("The features element is missing.");
                    }
                    FrameworkDTOHelper.ValidateFeatures(dto.FrameworkProperties, dto.Features.FeatureClasses,
                                                        dto.Features.FeatureInstances);
                }
                return dto;
            }
            catch (InvalidOperationException ex)
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException.
                // Validation errors already arrive as FeaturesDTOException and pass through
                // unchanged.
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        /// <summary>
        /// Write a FrameworkDTO instance to a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream to write to.
        /// </param>
        public void Write(Stream stream)
        {
            try
            {
                // The writer is neither flushed nor disposed here, so the stream stays open for
                // the caller.
                var writer = new XmlTextWriter(stream, Encoding)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 2
                };

                FrameworkSerializer.Serialize(writer, this);
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }
}
