/*
 * Converts a feature's class description to and from XML in a fixed namespace, using one shared
 * XmlSerializer for both directions. Read turns off DTD processing and external resolution, then
 * requires the featureClass element. Both methods wrap every failure in FeatureMetadataException,
 * so a caller such as Extractor.ExtractFeatureClass has one exception type to handle.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [XmlRoot(ElementName = FeatureMetadata.ROOT_ELEMENT, Namespace = FeatureMetadata.NAMESPACE)]
    public class FeatureMetadata
    {
        public const string NAMESPACE = "http://vendor.example/delivery-services/1-0/feature/metadata";
        public const string ROOT_ELEMENT = "feature-metadata";
        public const string FEATURE_CLASS_ELEMENT = "featureClass";

        /// <summary>
        /// This field is public and mutable, so changing it affects every later Write. Read does
        /// not use it, and the reader detects the encoding from the document.
        /// </summary>
        public static Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// Built once and reused, because each XmlSerializer construction is costly.
        /// </summary>
        private static readonly XmlSerializer FeatureMetadataSerializer =
            new XmlSerializer(typeof (FeatureMetadata), NAMESPACE);

        [XmlElement(ElementName = FEATURE_CLASS_ELEMENT, IsNullable = false)]
        public FeatureClass FeatureClass { get; set; }

        public void Write(Stream stream)
        {
            try
            {
                var writer = new XmlTextWriter(stream, Encoding);
                FeatureMetadataSerializer.Serialize(writer, this);
            }
            catch(Exception exception)
            {
                throw new FeatureMetadataException(Resources.XmlWriteError, exception);
            }
        }

        public static FeatureMetadata Read(Stream stream)
        {
            try
            {
                var reader = new XmlTextReader(stream)
                                 {
                                     WhitespaceHandling = WhitespaceHandling.None,
                                     DtdProcessing = DtdProcessing.Prohibit,
                                     XmlResolver = null
                                 };
                // A null result is returned as is. Only a non-null object without FeatureClass is
                // refused.
                var metadata = FeatureMetadataSerializer.Deserialize(reader) as FeatureMetadata;
                if(metadata != null)
                {
                    if(metadata.FeatureClass == null)
                    {
                        // This exception is caught by the general handler below and rewrapped with
                        // the SeeInnerException message.
                        throw new Exception(Resources.NoFeatureClassError);
                    }
                }
                return metadata;
            }
            catch(InvalidOperationException exception)
            {
                // XmlSerializer reports malformed or unexpected XML as InvalidOperationException,
                // so that case gets the XmlReadError message.
                throw new FeatureMetadataException(Resources.XmlReadError, exception);
            }
            catch (Exception exception)
            {
                throw new FeatureMetadataException(Resources.SeeInnerException, exception);
            }
        }
    }
}
