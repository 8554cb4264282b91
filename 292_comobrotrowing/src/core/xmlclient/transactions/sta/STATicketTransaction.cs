/*
 * Requests a ticket over the TalroTo protocol and exposes the fields of the reply. Callers set the
 * parameter properties, which are write-only from outside, before the transaction runs.
 * TransactImpl then builds a TRequestTicket from them, sends it, and copies the ticket, its type
 * and version, and the authority id and type into the read-only result properties. An error reply
 * goes to handleResponseError, and any other reply type raises a WireException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;

using TalroTo;

using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.xmlclient.transactions.sta
{

    public class STATicketTransaction : ParsedTransaction
    {
        public STATicketTransaction(IOConfig ioconfig, string protocol, string host, int port, string path) :
            base (ioconfig, protocol, host, port, path)
        {
        }
        #region Properties - Parameters
        public String[] AllowedTicketTypes
        {
            private get;
            set;
        }
        public String[] AllowedAuthorityIdTypes
        {
            private get;
            set;
        }
        public String Data
        {
            private get;
            set;
        }
        public String XData
        {
            private get;
            set;
        }
        public Dictionary<string, string> Values
        {
            private get;
            set;
        }
        public bool? Refreshable
        {
            private get;
            set;
        }
        #endregion

        #region Properties - Results
        public string Ticket
        {
            get;
            private set;
        }
        public string TicketType
        {
            get;
            private set;
        }
        public string TicketVersion
        {
            get;
            private set;
        }
        public string AuthorityId
        {
            get;
            private set;
        }
        public string AuthorityType
        {
            get;
            private set;
        }
        #endregion

        public override void TransactImpl()
        {
            TRequestTicket request = BuildRequest();
            XmlMessage[] responses = sendAndReceiveXmlMessage (request);
            // Only the first returned message is examined.
            XmlMessage response = responses[0];

            if (response is TResponseTicket)
            {
                TResponseTicket responseTicket = (TResponseTicket)response;
                if (responseTicket.ErrorId != null)
                {
                    handleResponseError(responseTicket);
                    // The result properties stay unset if handleResponseError returns instead of
                    // throwing.
                    return;
                }
                Ticket = responseTicket.Ticket.Ticket;
                TicketType = responseTicket.Ticket.ticketType;
                TicketVersion = responseTicket.TicketVersion;
                AuthorityId = responseTicket.AuthorityID.AuthorityID;
                AuthorityType = responseTicket.AuthorityID.authorityType;
            }
            else if (response is TResponseError)
            {
                handleResponseError(response);
            }
            else
            {
                // Any reply that is neither a ticket nor an error is treated as malformed.
                throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
            }
        }

        private TRequestTicket BuildRequest()
        {
            TRequestTicket ticketRequest = new TRequestTicket();

            // Both allowed-type lists are required, and a null or empty array stops the request
            // before anything is sent.
            if (CollectionUtils.IsNullOrEmpty(this.AllowedTicketTypes) ||
                CollectionUtils.IsNullOrEmpty(this.AllowedAuthorityIdTypes))
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            ticketRequest.AllowedTicketType = AllowedTicketTypes;
            ticketRequest.AllowedAuthorityIDType = AllowedAuthorityIdTypes;
            
            // Null Data and XData are left off the request rather than sent empty.
            if (this.Data != null)
            {
                ticketRequest.Data = this.Data;
            }
            if (this.XData != null)
            {
                ticketRequest.XData = this.XData;
            }
            if (this.Values != null)
            {
                foreach (KeyValuePair<string,string> pair in Values)
                {
                    // Every entry is checked before any TValue is built, so one bad pair rejects
                    // the whole dictionary; a name that Strings.IsEmptyOrWhitespace flags fails,
                    // while empty value strings pass.
                    if ( Strings.IsEmptyOrWhitespace( (pair.Key) ) )
                    {
                        throw new ArgumentException("names not allowed to be null");
                    }
                    if (pair.Value == null)
                    {
                        throw new ArgumentException("values not allowed to be null");
                    }

                }
                // For example, {"a": "1", "b": ""} becomes two TValue items, name "a" with value
                // "1" and name "b" with value "", wrapped in one TTicketData; an empty dictionary
                // still yields a TTicketData holding a zero-length array.
                TValue[] ticketValues = Values.Select(pair => new TValue {name = pair.Key, Value = pair.Value}).ToArray();
                ticketRequest.TicketData = new TTicketData {Value = ticketValues};
            }

            // A null Refreshable leaves TControl out entirely, while true and false both send a
            // TControl carrying that value.
            if (Refreshable != null)
            {
                ticketRequest.Control = new TControl
                                            {
                                                Refreshable = (bool) Refreshable
                                            };
            }

            return ticketRequest;
        }

        protected override XmlMarshall getProtocolMarshaller()
		{
			return new TalroToMarshaller(1, 0);	
		}
    }
}
