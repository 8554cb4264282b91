/*
 * One key with a list of string values, written as a property element with a key attribute and one
 * value element per entry. The key and values are only assigned through guarded setters. A null
 * key, a null list, or a list containing null throws ArgumentNullException, so neither is ever
 * null once constructed. Clone delegates to the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;


namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot("property", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionPropertyDto : ICloneable
    {
        /// <summary>
        /// These match the "data" and "property" literals that the other DTOs give in their
        /// XmlArray and XmlArrayItem attributes.
        /// </summary>
        public const string ArrayElement = "data";
        public const string PropertyElement = "property";
        private const string PropertyAttributeName = "key";
        private const string ValueElementName = "value";

        [XmlIgnore] private string propertyKey;

        [XmlIgnore] private List<string> values;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. Starting with an empty key and an empty
        /// list keeps the non-null rule.
        /// </summary>
        public SubscriptionPropertyDto()
        {
            PropertyKey = String.Empty;
            Values = new List<string>();
        }

        public SubscriptionPropertyDto(SubscriptionPropertyDto toCopy)
        {
            if (toCopy == null)
            {
                throw new ArgumentNullException("toCopy");
            }

            PropertyKey = toCopy.PropertyKey;
            Values = CopyUtilities.CloneList(toCopy.Values);
        }

        public SubscriptionPropertyDto(string name, IEnumerable<string> values)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            PropertyKey = name;
            Values = CopyUtilities.CloneList(values);
        }

        /// <summary>
        /// The cast selects the IEnumerable overload. Without it, the call would bind to this same
        /// params constructor, which C# rejects as a constructor calling itself.
        /// </summary>
        public SubscriptionPropertyDto(string name, params string[] values)
            : this(name, (IEnumerable<string>)values)
        {
        }

        /// <summary>
        /// The key is written as a namespace-qualified attribute. An empty string passes the
        /// setter, which rejects only null.
        /// </summary>
        [XmlAttribute(AttributeName = PropertyAttributeName, Namespace = Constants.DazzleSubscriptionsNamespace)]
        public string PropertyKey
        {
            get { return propertyKey; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(ValueElementName);
                }

                propertyKey = value;
            }
        }

        [XmlElement(ValueElementName)]
        public List<string> Values
        {
            get { return values; }
            set
            {
                // The setter keeps the caller's list itself rather than a copy, so later changes
                // to that list show up in this DTO.
                if (value == null || value.Contains(null))
                {
                    throw new ArgumentNullException(ValueElementName);
                }

                values = value;
            }
        }

        public object Clone()
        {
            return new SubscriptionPropertyDto(this);
        }
    }
}
