/*
 * Describes one account as an account element in the accounts namespace. Its six child elements
 * come in a fixed order, with the details block nested last.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a single Roaming Account.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "account", Namespace = Namespaces.Accounts)]
    public class AccountRecordDto
    {
        [XmlElement("id", Order = 1)]
        public string Id { get; set; }

        [XmlElement("name", Order = 2)]
        public string Name { get; set; }

        [XmlElement("description", Order = 3)]
        public string Description { get; set; }

        /// <summary>
        /// Published is a non-nullable bool, so it is always written, and it is written as false
        /// when never set.
        /// </summary>
        [XmlElement("published", Order = 4)]
        public bool Published { get; set; }

        [XmlElement("contentHash", Order = 5)]
        public string ContentHash { get; set; }

        [XmlElement("details", Order = 6)]
        public AccountDetailsDto Details { get; set; }
    }
}
