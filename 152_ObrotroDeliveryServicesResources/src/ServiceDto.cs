/*
 * Describes a service by id with its lists of HTTP methods and request and response content types,
 * each written as a wrapper element holding one item element per entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class ServiceDto
    {
        internal const string ServiceElement = "service";
        internal const string IdAttribute = "id";
        internal const string HttpMethodElement = "httpMethod";
        internal const string HttpMethodsElement = "httpMethods";
        internal const string RequestContentTypeElement = "requestContentType";
        internal const string RequestContentTypesElement = "requestContentTypes";
        internal const string ResponseContentTypeElement = "responseContentType";
        internal const string ResponseContentTypesElement = "responseContentTypes";

        /// <summary>
        /// Id becomes an attribute, not a child element.
        /// </summary>
        [XmlAttribute(IdAttribute)]
        public string Id { get; set; }

        /// <summary>
        /// For example [GET, POST] becomes
        /// &lt;httpMethods&gt;&lt;httpMethod&gt;GET&lt;/httpMethod&gt;&lt;httpMethod&gt;POST&lt;/httpMethod&gt;&lt;/httpMethods&gt;;
        /// a null list writes no wrapper and an empty one writes an empty wrapper.
        /// </summary>
        [XmlArray(HttpMethodsElement)]
        [XmlArrayItem(HttpMethodElement)]
        public List<String> HttpMethods { get; set; }

        [XmlArray(RequestContentTypesElement)]
        [XmlArrayItem(RequestContentTypeElement)]
        public List<String> RequestContentTypes { get; set; }

        [XmlArray(ResponseContentTypesElement)]
        [XmlArrayItem(ResponseContentTypeElement)]
        public List<String> ResponseContentTypes { get; set; }
    }
}
