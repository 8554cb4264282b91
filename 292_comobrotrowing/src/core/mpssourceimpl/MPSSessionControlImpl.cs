using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using InternalAPI.MPSSourceApi;

using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.core.xmlclient.types;
using Obrotro.DeliveryServices.ServiceLocator;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// MPS session disconnection and logoff
    /// </summary>
    public class MPSSessionControlImpl : MPSSessionControl, Behavior
    {
        /// <summary>
        /// The MPS Source which owns the MPS session control object
        /// </summary>
        private readonly MPSSourceImpl mpsSource;

        /// <summary>
        /// Construct a MPSSessionControl object
        /// </summary>
        ///
        /// <param name="mpsSource">the MPS interface source</param>
        public MPSSessionControlImpl(MPSSourceImpl mpsSource)
        {
            this.mpsSource = mpsSource;
        }

        /// <summary>
        /// Disconnect a user's session 
        /// </summary>
        ///
        /// <param name="env">the user's environment</param>
        /// <param name="tickets">the list of tickets to be disconnected</param>
        ///
        /// <returns>true if operation completes successfully</returns>
        public bool DisconnectSessions(Context env, IList<Ticket> tickets)
        {
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException(
                    String.Format("Access token required for disconnect transaction"),
                    mpsSource.Name, mpsSource);
            }

            // The TransactionStatusException handler below only covers the farm call; the early
            // return never reaches it.
            try
            {
                // RDP sessions don't have the necessary information to be disconnected using the
                // disconnect operation so we disable this call
                if (IsRdpSession())
                {
                    return true;
                }

                // Only tickets from this source's farm are sent; tickets from other farms are
                // silently dropped.
                List<Ticket> ticketList = FilterTicketsByFarmName(tickets);
                
                return mpsSource.FarmFacade.DisconnectSessions(env, accessToken, ticketList);
            }
            catch (TransactionStatusException tse)
            {
                AccessTokenException accessException =
                    AccessStatusConverter.convertToException(tse, "Access token exception in disconnect transaction",
                    	                                     accessToken, mpsSource.Name, mpsSource, mpsSource);
                // Access-token failures are thrown as is; every other status becomes
                // SourceIOException.
                if (accessException != null)
                {
                    throw accessException;
                }

                throw new SourceIOException(tse);
            }
        }

        private bool IsRdpSession()
        {
            // True only when RDP is the single client type in the source list; a list that mixes
            // RDP with other types returns false.
            return (mpsSource.ClientTypeList.Contains(ClientType.RDP) && (mpsSource.ClientTypeList.Count == 1));
        }

        /// <summary>
        /// Log off a user's session 
        /// </summary>
        ///
        /// <param name="env">the user's environment</param>
        /// <param name="tickets">the list of tickets to be logged off</param>
        ///
        /// <returns>true if operation completes successfully</returns>
        public bool LogoffSessions(Context env, IList<Ticket> tickets)
        {
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);
            if (accessToken == null)
            {
                // The message names the disconnect transaction even though this is logoff.
                throw new AccessTokenRequiredException(
                    String.Format("Access token required for disconnect transaction"),
                    mpsSource.Name, mpsSource);
            }

            try
            {
                // RDP sessions don't have the necessary information to be logged off using the
                // logoff operation so we disable this call
                if (IsRdpSession())
                {
                    return true;
                }

                // Only tickets from this source's farm are sent; an empty result is still passed
                // on to the facade.
                List<Ticket> ticketList = FilterTicketsByFarmName(tickets);

                return mpsSource.FarmFacade.LogoffSessions(env, accessToken, ticketList);
            }
            catch (TransactionStatusException tse)
            {
                AccessTokenException accessException =
                    AccessStatusConverter.convertToException(tse, "Access token exception in disconnect transaction",
                    	                                     accessToken, mpsSource.Name, mpsSource, mpsSource);
                if (accessException != null)
                {
                    throw accessException;
                }

                throw new SourceIOException(tse);
            }
        }


        /// <summary>
        /// Returns an empty list when FarmConfig is null, so no ticket is sent at all. The tickets
        /// argument must not be null whenever FarmConfig is set.
        /// </summary>
        private List<Ticket> FilterTicketsByFarmName(IEnumerable<Ticket> tickets)
        {
            List<Ticket> ticketList = new List<Ticket>();
            if (mpsSource.FarmConfig != null)
            {
                string farmName = mpsSource.FarmConfig.Name;
                ticketList.AddRange(tickets.Where(t => t.FarmName == farmName));
            }

            return ticketList;
        }

    }
}
