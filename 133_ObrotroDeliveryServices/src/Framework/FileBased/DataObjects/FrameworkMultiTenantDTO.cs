using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// Top-level class for serialising Framework Multi-Tenant objects to/from XML
    /// </summary>
    [XmlRoot("framework", Namespace = "http://obrotro.com/delivery-services/2-0/framework/")]
    public class FrameworkMultiTenantDTO : FrameworkDTO
    {
        /// <summary> Namespace stated here should be the same as outlined in FrameworkDTO </summary>
        public const string MultiTenantNamespace = "http://obrotro.com/delivery-services/2-3/framework/";

        /// <summary> Mandatory element for Tenant in Multi-Tenant framework </summary>
        public const string TenantsElement = "tenants";

        /// <summary> Element for a single Tenant in Multi-Tenant framework </summary>
        public const string TenantElement = "tenant";

        /// <summary> Serializer for the Multi-Tenant framework. </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkMultiTenantDTO), "http://obrotro.com/delivery-services/2-0/framework/");

        /// <summary> List of Tenants. </summary>
        private List<FrameworkTenant> tenants;

        /// <summary>
        ///  List of Tenants in the DDC, each specifying its own set of features.
        /// </summary>
        [XmlArray(ElementName = TenantsElement, Namespace = MultiTenantNamespace, IsNullable = true)]
        [XmlArrayItem(ElementName = TenantElement, Namespace = MultiTenantNamespace)]
        public List<FrameworkTenant> Tenants
        {
            // The property is nullable in XML, so after deserialisation Tenants can be null when
            // the element is absent or marked nil.
            get { return tenants; }
            set { tenants = value; }
        }

        /// <summary>
        /// Reads Framework Features from an input stream
        /// </summary>
        /// <param name="stream">Stream to read</param>
        /// <returns>Features from the XML.</returns>
        public static new FrameworkMultiTenantDTO Read(Stream stream)
        {
            try
            {
                // Whitespace-only text nodes are dropped before deserialisation, so indentation in
                // the file does not become content.
                var xmlTextReader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None };
                // The "as" cast yields null for a root of another type, and null is returned
                // without validation.
                var frameworkDTO = FrameworkSerializer.Deserialize(xmlTextReader) as FrameworkMultiTenantDTO;

                if (frameworkDTO != null)
                {
                    // A document with no features element is reported through the handler below
                    // as a read error.
                    if (frameworkDTO.Features == null)
                    {
                        throw new InvalidOperationException("The features element is missing.");
                    }

                    FrameworkMultiTenantDTOHelper.ValidateFeatures(frameworkDTO.FrameworkProperties, frameworkDTO.Tenants, frameworkDTO.Features.FeatureClasses, frameworkDTO.Features.FeatureInstances);
                }

                return frameworkDTO;
            }
            catch (InvalidOperationException ex)
            {
                // XmlSerializer reports malformed or unexpected XML as InvalidOperationException,
                // and this wraps it as a read error. Validation failures arrive already wrapped as
                // FeaturesDTOException and pass through unchanged.
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        /// <summary>
        /// Writes Features to an output stream
        /// </summary>
        /// <param name="stream">Stream in which to write the features</param>
        public new void Write(Stream stream)
        {
            try
            {
                // Encoding comes from the FrameworkDTO base class. The writer is not flushed or
                // disposed, so any output it still buffers may not reach the stream.
                var xmlTextWriter = new XmlTextWriter(stream, Encoding) { Formatting = Formatting.Indented, Indentation = 2 };
                FrameworkSerializer.Serialize(xmlTextWriter, this);
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }
}
