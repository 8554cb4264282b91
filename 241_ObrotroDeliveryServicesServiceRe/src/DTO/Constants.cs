/*
 * Holds the namespace, schema-location and version strings that the service record XML types
 * share, so their serializer attributes and getters agree.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO {
    public static class Constants {
        #region Constants and Fields

        internal const string ServiceElementName = "Service";
        internal const string ServiceRecordNamespace = "http://www.obrotro.com/ServiceRecord";
        /// <summary>
        /// An xsi:schemaLocation value is a namespace URI and a schema file name separated by a
        /// single space.
        /// </summary>
        internal const string ServiceRecordSchemaLocation = "http://www.obrotro.com/ServiceRecord ServiceRecord.xsd";
        internal const string DiscoverySchemaLocation = "http://www.obrotro.com/ServiceRecord Discovery.xsd";
        internal const string ServiceRecordVersion = "1.0";

        internal const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        internal const string XsiSchemaLocationAttributeName = "schemaLocation";

        #endregion
    }
}
