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
    /// The same root and namespace as the base class, so older files without tenants still
    /// deserialize. Tenants then stays null.
    /// </summary>
    [XmlRoot(
        ElementName = RootElement,
        Namespace = Namespace)]
    public class FrameworkMultiTenantDTO : FrameworkDTO
    {
        // Namespaces
        public const string MultiTenantNamespace = "http://obrotro.com/delivery-services/2-3/framework/"; 

        /// <summary>
        /// Root element for the tenants - "tenants"
        /// </summary>
        public const string TenantsElement = "tenants";

        /// <summary>
        /// Element for a tenant - "tenant"
        /// </summary>
        public const string TenantElement = "tenant";

        /// <summary>
        /// This hides the base serializer, so the subclass reads and writes its own type including
        /// Tenants.
        /// </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkMultiTenantDTO),
                                                                                      Namespace);

        /// <summary>
        /// Tenants       
        /// </summary>
        [XmlArrayItem(ElementName = TenantElement, Namespace = MultiTenantNamespace)]
        [XmlArray(ElementName = TenantsElement, IsNullable = true, Namespace = MultiTenantNamespace)]
        public List<FrameworkTenant> Tenants { get; set; } 

        /// <summary>
        /// Read into a <see cref="FrameworkMultiTenantDTO"/> instance from a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream to read from.
        /// </param>
        /// <returns>The resulting FrameworkDTO.</returns>
        public new static FrameworkMultiTenantDTO Read(Stream stream)
        {
            // This hides FrameworkDTO.Read through "new", so it is chosen only when called through
            // this type.
            try
            {
                var reader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None };
                var dto = FrameworkSerializer.Deserialize(reader) as FrameworkMultiTenantDTO;
                if (dto != null)
                {
                    // As in FrameworkDTO.Read, a file without the features element is a read error.
                    if (dto.Features == null)
                    {
                        throw new InvalidOperationException("The features element is missing.");
                    }
                    // A tenants element marked nil leaves dto.Tenants null, so the tenant
                    // checks are given an empty list instead.
                    FrameworkMultiTenantDTOHelper.ValidateFeatures(dto.FrameworkProperties, dto.Tenants ?? new List<FrameworkTenant>(), dto.Features.FeatureClasses,
                                                        dto.Features.FeatureInstances);
                }
                return dto;
            }
            catch (InvalidOperationException ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        /// <summary>
        /// Write a FrameworkDTO instance to a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream to write to.
        /// </param>
        public new void Write(Stream stream)
        {
            try
            {
                // Uses the shared static Encoding (UTF-8 by default). Changing that field affects
                // both the base class and this class.
                var writer = new XmlTextWriter(stream, Encoding)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 2
                };

                // "new" hides the base Write, so a FrameworkDTO reference still writes through the
                // base serializer and drops the tenants.
                FrameworkSerializer.Serialize(writer, this);
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }
}
