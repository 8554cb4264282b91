/*
 * Requests tickets from a group of STA URLs and packs them into one ServiceAddressTicket.
 * getTicket validates its input and builds an escaped XML connection-info document. It then asks a
 * per-group ServiceSelector for STA URLs one at a time, running an STATicketTransaction against
 * each until it holds one sub-ticket, or two when two tickets are wanted. Selectors come from
 * ServicePools cached per STAGroup under a lock, and the selector's tried and failed marks are
 * cleared after each attempt. The v4TicketCapable flag starts true and is switched off once an STA
 * rejects a v4 request, so later calls on the same instance ask for v1 tickets.
 */
namespace com.obrotro.wing.core.xmlclient
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using com.obrotro.wing;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core.xmlclient.transactions.sta;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util.serviceselector;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using Private.Logging;
    using WingPerformanceCounters;

    public class STAClientImpl : STAClient
    {
        private static readonly string TICKET_SEPARATOR = ";";
        private static readonly string STA_VERSION1 = "STA-v1";
        private static readonly string STA_VERSION4 = "STA-v4";
        private static readonly string PROTOCOL = "ICA";
        private static readonly string ANONYMOUS = "Anonymous";
        private static readonly string VALUENAME_ICA_ADDRESS = "ICAAddress";
        private static readonly string VALUENAME_CGP_ADDRESS = "CGPAddress";
        private static readonly string VALUENAME_SSLRELAY_ADDRESS = "SSLRelayAddress";
        private static readonly string VALUENAME_XDATA = "XData";
        private static readonly string VALUENAME_REFRESHABLE = "Refreshable";

        /// <summary>
        /// Passed to every STATicketTransaction; dispose clears it, after which getTicket throws
        /// InvalidOperationException.
        /// </summary>
        private IOConfig ioconfig = null;
        /// <summary>
        /// Set false when an STA answers a v4 request with the bad-request error id, and never set
        /// back, so every later request from this instance uses v1.
        /// </summary>
        private bool v4TicketCapable;
        /// <summary>
        /// One pool per STA group, created on first use in GetServiceSelector and guarded by
        /// locking this dictionary.
        /// </summary>
        private readonly Dictionary<STAGroup, ServicePool<string>> servicePools = new Dictionary<STAGroup, ServicePool<string>>();

        /// <summary>
        /// Schemes accepted by CreateTransactionWithUrl; any other scheme surfaces as
        /// MalformedURLException, which marks that STA failed.
        /// </summary>
        private static readonly List<string> allowedStaSchemes = new List<string> { Uri.UriSchemeHttp, Uri.UriSchemeHttps, "ssl" };

        public STAClientImpl(IOConfig ioconfig)
        {
            this.ioconfig = ioconfig;
            this.v4TicketCapable = true;
        }

        /// <summary>
        /// Returns a selector from the group's cached pool, creating the pool on first use.
        /// UseLoadBalancing picks Iterate, otherwise First, over the group's StaURLs with its
        /// BypassDuration. The pool is stored under a new STAGroup built from the argument, so
        /// later lookups rely on STAGroup's equality and hash code.
        /// </summary>
        private ServiceSelector<string> GetServiceSelector(STAGroup stagroup)
        {
            lock (servicePools)
            {
                var servicePool = servicePools.GetOrDefault(stagroup);
                if (servicePool == null)
                {
                    var serviceIdentifiers = stagroup.StaURLs.ToList();
                    var serviceSelectorType = stagroup.UseLoadBalancing ? ServiceSelectorType.Iterate : ServiceSelectorType.First;
                    servicePool = new ServicePool<string>(serviceSelectorType, serviceIdentifiers, stagroup.BypassDuration);
                    this.servicePools[new STAGroup(stagroup)] = servicePool;
                }

                return servicePool.getServiceSelector();
            }
        }

        /// <summary>
        /// Returns a ticket built from one sub-ticket, or from two when UseTwoTickets is set and a
        /// second STA succeeds; throws SourceIOException when no STA returns any.
        /// </summary>
        public ServiceAddressTicket getTicket(STATicketData ticketData)
        {
            // A missing ICA server address, token or application name is rejected before any
            // network call.
            if (ticketData.IcaServerAddress == null || ticketData.Token == null || ticketData.ApplicationName == null)
            {
                throw new ArgumentOutOfRangeException("ticketData");
            }

            if (ticketData.StaGroup == null)
            {
                throw new InvalidOperationException("Need to set STAs before getting ticket");
            }

            if (ioconfig == null)
            {
                throw new InvalidOperationException("Need to set IOConfig before getting ticket");
            }

            // get user info from access token
            string userName = ANONYMOUS;
            string userDomain = ANONYMOUS;

            // Without an account identity the connection document names both the user and the
            // domain as Anonymous.
            var accountIdentity = ticketData.Token.AccountIdentity;
            if (accountIdentity != null)
            {
                userName = accountIdentity.getAccount(string.Empty);
                userDomain = accountIdentity.getAuthority(string.Empty);
            }

            // Either session reliability or two tickets asks for a v4 ticket, but only while this
            // instance is still v4-capable.
            var useMultiHop = ticketData.UseSessionReliability || ticketData.UseTwoTickets;

            // The same escaped document goes as extra data to every STA tried in this call.
            string ctxConnInfo = GenerateCtxConnInfoDoc(ticketData.IcaServerAddress, userName, userDomain, ticketData.ApplicationName, PROTOCOL);
            List<string[]> subTickets = new List<string[]>();

            ServiceSelector<string> serviceSelector = GetServiceSelector(ticketData.StaGroup);

            try
            {
                // retry until we don't have any (func) STAs available to retry or we get enough tickets back
                while (subTickets.Count < (ticketData.UseTwoTickets ? 2 : 1))
                {
                    // True only until the first sub-ticket arrives; passed to getService as its
                    // forceRetry argument.
                    var forceRetry = subTickets.Count == 0;
                    var sta = serviceSelector.getService(forceRetry);

                    // A null STA means the selector has nothing left to offer. With two tickets
                    // wanted and one already in hand, the loop stops and BuildTicket falls back to
                    // the single-ticket form.
                    if (sta == null)
                    {
                        // if there are no more STA left break and return what is in subticket.
                        if (subTickets.Count > 0)
                        {
                            break;
                        }
                        else
                        {
                            WingPrivateLogger.LogSTAClientImplAllStasFailed();
                            throw new SourceIOException(XmlClientLocaliser.GetAllStasFailedMessage(), null);
                        }
                    }

                    STATicketTransaction trans = null;
                    try
                    {
                        trans = CreateTransactionWithUrl(sta);

                        // A null result means the reply had the wrong ticket type or authority
                        // type, or an all-zero ticket.
                        var subTicket = TryTaTransaction(trans, ticketData.IcaServerAddress, ticketData.CgpServerAddress, ticketData.CgpIcaServerAddress, ticketData.SslRelayAddress, ctxConnInfo, useMultiHop && v4TicketCapable);
                        if (subTicket == null)
                        {
                            serviceSelector.markFailed(sta);
                        }
                        else
                        {
                            // A successful STA is marked tried rather than failed.
                            serviceSelector.markTried(sta);
                            subTickets.Add(subTicket);
                        }
                    }
                    catch (MalformedURLException)
                    {
                        WingPrivateLogger.LogStaClientInvalidStaAddress(sta);
                        serviceSelector.markFailed(sta);
                    }
                    catch (WireException e)
                    {
                        // A bad-request reply to a v4 attempt does not mark the STA failed; v4 is
                        // switched off and the loop comes round again, so the next request asks
                        // for a v1 ticket.
                        if (useMultiHop && v4TicketCapable && e.ErrorId == WireException.ErrorId_CharlotteErrorBadRequest)
                        {
                            WingPrivateLogger.LogStaClientImplStaV4TicketsNotSupported(sta);
                            this.v4TicketCapable = false;
                        }
                        else
                        {
                            // Logs only the first failure of an STA in this call, so repeated
                            // failures of the same STA are not logged again.
                            if (!serviceSelector.isFailed(sta))
                            {
                                e.logException(trans, XmlClientLocaliser.GetStaFailedMessage());
                            }

                            serviceSelector.markFailed(sta);
                        }

                    }
                    catch (TransactionStatusException e)
                    {
                        if (!serviceSelector.isFailed(sta))
                        {
                            e.logException(trans, XmlClientLocaliser.GetStaFailedMessage());
                        }

                        serviceSelector.markFailed(sta);
                    }
                }
            }
            finally
            {
                // clear the failed and tried list
                serviceSelector.clearTriedServices();
            }

            // At least one sub-ticket is guaranteed here, because the loop throws when none was
            // obtained.
            var ticket = BuildTicket(subTickets, ticketData.UseTwoTickets);
            return ticket;
        }

        /// <summary>
        /// Joins sub-ticket fields, each preceded by ';'. One entry [v, A, T] gives ';v;A;T'. Two
        /// entries [v1, A1, T1] and [v2, A2, T2] give ';42;A1;T1;A2;T2': the fixed 42 replaces the
        /// version, and the second version is dropped. useTwoTickets with only one entry gives the
        /// single form. At least one entry is required.
        /// </summary>
        private static ServiceAddressTicket BuildTicket(IList<string[]> subTickets, bool useTwoTickets)
        {
            var subTicketCount = subTickets.Count;

            // build the ticket
            string[] subTicket1 = subTickets[0];
            string ticket = TICKET_SEPARATOR;

            if (useTwoTickets && subTicketCount == 2)
            {
                ticket = ticket + "42";
            }
            else
            {
                ticket = ticket + subTicket1[0];
            }

            ticket = ticket + TICKET_SEPARATOR + subTicket1[1] + TICKET_SEPARATOR + subTicket1[2];

            if (useTwoTickets && subTicketCount == 2)
            {
                string[] subTicket2 = subTickets[1];
                ticket = ticket + TICKET_SEPARATOR + subTicket2[1] + TICKET_SEPARATOR + subTicket2[2];
            }

            return new ServiceAddressTicket(ticket);
        }

        /// <summary>
        /// Disposes the IOConfig once; later calls do nothing, and getTicket then throws because
        /// ioconfig is null.
        /// </summary>
        public void dispose()
        {
            if (ioconfig != null)
            {
                ioconfig.dispose();
                ioconfig = null;
            }
        }

        /// <summary>
        /// Turns an STA URL into a transaction on its scheme, host, port, and path plus query. A
        /// null URL, an unparseable one, or a scheme outside allowedStaSchemes all surface as
        /// MalformedURLException.
        /// </summary>
        private STATicketTransaction CreateTransactionWithUrl(string urlString)
        {
            try
            {
                var uri = new Uri(urlString);

                if (!allowedStaSchemes.Contains(uri.Scheme))
                {
                    throw new MalformedURLException(urlString);
                }

                var port = uri.Port;
                if (port == -1 && uri.Scheme == "ssl") port = 443;
                return new STATicketTransaction(ioconfig, uri.Scheme, uri.Host, port, uri.PathAndQuery);
            }
            catch (ArgumentNullException)
            {
                throw new MalformedURLException(urlString ?? "");
            }
            catch (UriFormatException)
            {
                throw new MalformedURLException(urlString);
            }
        }

        /// <summary>
        /// Try STA transaction
        /// </summary>
        /// <returns> An array of transaction version, ticket auth id and ticket </returns>
        private static string[] TryTaTransaction(STATicketTransaction trans, ServiceAddress icaServerAddress, ServiceAddress cgpServerAddress, 
                                                 ServiceAddress cgpIcaServerAddress, ServiceAddress sslRelayAddress, string xData, bool tryV4Tickets)
        {
            // v4 requests carry named values: the ICA address, optional CGP and SSL relay
            // addresses, the connection document, and Refreshable=false. v1 requests carry only
            // the ICA address and the document. Both kinds allow only STA-v1 authority ids.
            string supportedVersion;
            var supportedAuthorities = STA_VERSION1;

            if (tryV4Tickets)
            {
                supportedVersion = STA_VERSION4;
                // Charlotte V2

                var values = new Dictionary<string, string>();
                values[VALUENAME_ICA_ADDRESS] = icaServerAddress.Address;

                if ((cgpServerAddress != null) && (cgpIcaServerAddress != null))
                {
                    // Sent only when both CGP addresses exist, joined as '<cgp>:<cgpIca>'.
                    values[VALUENAME_CGP_ADDRESS] = cgpServerAddress.Address + ":" + cgpIcaServerAddress.Address;
                }

                if (sslRelayAddress != null)
                {
                    values[VALUENAME_SSLRELAY_ADDRESS] = sslRelayAddress.Address;
                }

                values[VALUENAME_XDATA] = xData;
                values[VALUENAME_REFRESHABLE] = "false";
                trans.Values = values;
                trans.Refreshable = false;
            }
            else
            {
                // Charlotte V1
                supportedVersion = STA_VERSION1;
                trans.Data = icaServerAddress.Address;
                trans.XData = xData;
            }

            // send the request
            trans.AllowedTicketTypes = new string[] { supportedVersion };
            trans.AllowedAuthorityIdTypes = new string[] { supportedAuthorities };
            trans.Transact();

            // The reply is accepted only if its ticket type and authority type match the request
            // and the ticket is not all zeros. The returned array holds version, authority id and
            // ticket, which BuildTicket reads at indexes 0, 1 and 2.
            if (supportedVersion.Equals(trans.TicketType)
                    && supportedAuthorities.Equals(trans.AuthorityType)
                    && !IsDummyTicket(trans.Ticket))
            {
                return new string[] { trans.TicketVersion, trans.AuthorityId, trans.Ticket };
            }
            else
            {
                WingPrivateLogger.LogStaClientImplBadTicket(trans.RequestUrl, supportedVersion, trans.TicketType, supportedAuthorities, trans.AuthorityType);
                return null;
            }
        }

        /// <summary>
        /// True for a non-empty string made only of '0' characters, such as '0000'; null or empty
        /// gives false.
        /// </summary>
        private static bool IsDummyTicket(string ticket)
        {
            return !string.IsNullOrEmpty(ticket) && ticket.All(x => (x == '0'));
        }

        /// <summary>
        /// Builds the connection-info XML that is sent as XData; its DOCTYPE line sits inside an
        /// XML comment, and every value goes through Escape.
        /// </summary>
        private static string GenerateCtxConnInfoDoc(
            ServiceAddress serverAddress,
            string userName,
            string userDomain,
            string applicationName,
            string protocol)
        {
            string ctxConnInfo = "<?xml version=\"1.0\"?>";
            ctxConnInfo = ctxConnInfo + "<!--DOCTYPE CtxConnInfoProtocol SYSTEM \"CtxConnInfo.dtd\"-->";
            ctxConnInfo = ctxConnInfo + "<CtxConnInfo version=\"1.0\">";
            ctxConnInfo = ctxConnInfo + "<ServerAddress>" + Escape(serverAddress.Address) + "</ServerAddress>";
            ctxConnInfo = ctxConnInfo + "<UserName>" + Escape(userName) + "</UserName>";
            ctxConnInfo = ctxConnInfo + "<UserDomain>" + Escape(userDomain) + "</UserDomain>";
            ctxConnInfo = ctxConnInfo + "<ApplicationName>" + Escape(applicationName) + "</ApplicationName>";
            ctxConnInfo = ctxConnInfo + "<Protocol>" + Escape(protocol) + "</Protocol>";
            ctxConnInfo = ctxConnInfo + "</CtxConnInfo>";
            return ctxConnInfo;
        }

        /// <summary>
        /// Replaces the five XML special characters with entities, for example a&amp;b&lt;"c"
        /// becomes a&amp;amp;b&amp;lt;&amp;quot;c&amp;quot;; all other characters are copied
        /// unchanged.
        /// </summary>
        private static string Escape(string value)
        {
            char c;
            StringBuilder buffer = new StringBuilder();
            for (int loop = 0; loop < value.Length; ++loop)
            {
                switch (c = value[loop])
                {
                    case '&':
                        buffer.Append("&amp;");
                        break;
                    case '<':
                        buffer.Append("&lt;");
                        break;
                    case '>':
                        buffer.Append("&gt;");
                        break;
                    case '\'':
                        buffer.Append("&apos;");
                        break;
                    case '"':
                        buffer.Append("&quot;");
                        break;
                    default:
                        buffer.Append(c);
                        break;
                }
            }
            return buffer.ToString();
        }
    }

}
