/*
 * Holds one launch result detail whose payload in Item is one of five kinds, recorded in
 * DetailType. The serializer writes Item under the element name DetailType selects and sets
 * DetailType from the element name when reading; the typed properties such as Error and Ica read
 * or set Item and DetailType together so the two stay matched.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class LaunchResultDetailDto
    {
        /// <summary>
        /// Each XmlEnum name equals an element name declared on Item, which is how the choice
        /// identifier maps a value to its element.
        /// </summary>
        public enum DetailTypeEnum
        {
            [XmlEnum("ica")]
            Ica,
            [XmlEnum("rade")]
            Rade,
            [XmlEnum("other")]
            Other,
            [XmlEnum("retry")]
            Retry,
            [XmlEnum("error")]
            Error
        }

        private const string ICA_ELEMENT = "ica";
        private const string RADE_ELEMENT = "rade";
        private const string OTHER_ELEMENT = "other";
        private const string RETRY_ELEMENT = "retry";
        private const string ERROR_ELEMENT = "error";
        private const string TYPE_ATTRIBUTE = "type";

        /// <summary>
        /// The ica and rade elements both carry a string, so the type alone cannot pick the
        /// element; DetailType decides it.
        /// </summary>
        [XmlChoiceIdentifier("DetailType")]
        [XmlElement("ica", typeof(string))]
        [XmlElement("other", typeof(OtherDetail))]
        [XmlElement("retry", typeof(RetryDetail))]
        [XmlElement("error", typeof(ErrorDetail))]
        [XmlElement("rade", typeof(string))]
        public object Item { set; get; }

        /// <summary>
        /// A new instance has DetailType Ica, the enum's zero value, until a typed setter or the
        /// serializer changes it.
        /// </summary>
        [XmlAttribute(AttributeName = TYPE_ATTRIBUTE)]
        public DetailTypeEnum DetailType { get; set; }

        /// <summary>
        /// No XmlArray here, so each ticket is written as its own logonTicket element directly
        /// inside this one, with no wrapper.
        /// </summary>
        [XmlElement("logonTicket", IsNullable = false)]
        public List<string> LogonTickets { set; get; }

        [XmlElement(ElementName = "remedyHint", IsNullable = false)]
        public List<string> RemedyHints { set; get; }

        [XmlIgnore]
        public ErrorDetail Error
        {
            get
            {
                // Returns null when another kind is stored, so callers can test each typed
                // property in turn.
                return DetailTypeEnum.Error.Equals(DetailType) ?
                           ((ErrorDetail) Item) : null;
            }
            set
            {
                DetailType = DetailTypeEnum.Error;
                Item = value;
            }
        }

        [XmlIgnore]
        public RetryDetail Retry
        {
            get
            {
                return DetailTypeEnum.Retry.Equals(DetailType) ?
                           ((RetryDetail)Item) : null;
            }
            set
            {
                DetailType = DetailTypeEnum.Retry;
                Item = value;
            }
        }

        [XmlIgnore]
        public string Ica
        {
            get
            {
                return DetailTypeEnum.Ica.Equals(DetailType) ?
                           ((string) Item) : null;
            }
            set
            {
                DetailType = DetailTypeEnum.Ica;
                Item = value;
            }
        }

        [XmlIgnore]
        public string Rade
        {
            get
            {
                return DetailTypeEnum.Rade.Equals(DetailType) ?
                           ((string)Item) : null;
            }
            set
            {
                DetailType = DetailTypeEnum.Rade;
                Item = value;
            }
        }

        [XmlIgnore]
        public OtherDetail Other
        {
            get
            {
                return DetailTypeEnum.Other.Equals(DetailType) ?
                           ((OtherDetail)Item) : null;
            }
            set
            {
                DetailType = DetailTypeEnum.Other;
                Item = value;
            }
        }
    }
}
