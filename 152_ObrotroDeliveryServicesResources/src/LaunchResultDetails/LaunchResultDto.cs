/*
 * Defines the XML shapes for the details of a launch result: a retry hint, an error id, and an
 * other detail that nests a list of named addresses and a ticket made of a value and user name,
 * password and domain fragments. Every class pairs a public parameterless constructor, which
 * XmlSerializer needs to create instances when reading, with a convenience constructor that fills
 * the fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class RetryDetail
    {
        public RetryDetail() { }

        public RetryDetail(string reason, int after, string url)
        {
            Reason = reason;
            After = after;
            Url = url;
        }

        [XmlElement(ElementName = "url")]
        public string Url { get; set; }
        [XmlElement(ElementName = "after")]
        public int After { get; set; }
        [XmlElement(ElementName = "reason")]
        public string Reason { get; set; }
    }

    [Serializable]
    public class ErrorDetail
    {
        public ErrorDetail() { }

        public ErrorDetail(string id)
        {
            Id = id;
        }

        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
    }

    [Serializable]
    public class OtherDetail
    {
        public OtherDetail() { }

        /// <summary>
        /// Builds exactly one address from the name and value, and passes the ticket value and the
        /// three credentials down to OtherDetailTicket, which creates the fragments object in turn.
        /// </summary>
        public OtherDetail(string addressName, string addressValue, string ticketValue, string username, string password, string domain)
        {
            Ticket = new OtherDetailTicket(ticketValue, username, password, domain);

            Addresses = new List<OtherDetailAddress>()
            {
                new OtherDetailAddress(addressName, addressValue)
            };
        }

        /// <summary>
        /// The Order values write addresses before ticket; once Order is set on one serialized
        /// member of a class, XmlSerializer requires it on all of them, which is why both members
        /// carry it.
        /// </summary>
        [XmlArray(ElementName = "addresses", Order = 1)]
        [XmlArrayItem(ElementName = "address")]
        public List<OtherDetailAddress> Addresses { get; set; }

        [XmlElement(ElementName = "ticket", Order = 2)]
        public OtherDetailTicket Ticket { get; set; }
    }

    [Serializable]
    public class OtherDetailAddress
    {
        public OtherDetailAddress() { }

        public OtherDetailAddress(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [XmlElement(ElementName = "name", Order = 1)]
        public string Name { get; set; }

        [XmlElement(ElementName = "value", Order = 2)]
        public string Value { get; set; }
    }

    [Serializable]
    public class OtherDetailTicket
    {
        public OtherDetailTicket() { }

        /// <summary>
        /// Fragments is assigned before Value here, but the Order values fix the output order as
        /// fragments first and then value.
        /// </summary>
        public OtherDetailTicket(string value, string username, string password, string domain)
        {
            Fragments = new OtherDetailTicketFragments(username, password, domain);
            Value = value;
        }

        [XmlElement(ElementName = "fragments", Order = 1)]
        public OtherDetailTicketFragments Fragments { get; set; }

        [XmlElement(ElementName = "value", Order = 2)]
        public string Value { get; set; }
    }

    [Serializable]
    public class OtherDetailTicketFragments
    {
        public OtherDetailTicketFragments() { }

        public OtherDetailTicketFragments(string username, string password, string domain)
        {
            Username = username;
            Password = password;
            Domain = domain;
        }

        /// <summary>
        /// No IsNullable is set, so a null username, password or domain is left out of the
        /// fragments element.
        /// </summary>
        [XmlElement(ElementName = "username", Order = 1)]
        public string Username { get; set; }

        [XmlElement(ElementName = "password", Order = 2)]
        public string Password { get; set; }

        [XmlElement(ElementName = "domain", Order = 3)]
        public string Domain { get; set; }
    }
}
