using System.Collections.Generic;
using com.obrotro.wing;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// a behavior which can perform a session control operation.
    /// </summary>
    public interface MPSSessionControl : Behavior
    {
        /// <summary>
        ///  Disconnect tickets from a same session
        ///  1. Acquire ticket/sessionID from streamed app
        ///  2. Call ticket to get state
        ///  3. If state==active-"multi-session" and sessionID mark as multi-session, SRK is allowed, else throw exp notifying
        ///  4. If state==active-"sharedsession" then SRK is prohibited due to EUEM so throw exp and notify user
        ///  5. If state==disconnected then SRK prohibited as does not need it and thrown exp to notify user
        /// </summary>
        /// <param name="env"> Staticenvironment</param>
        /// <param name="tickets">a list of ticket which is in the same session </param>
        /// <returns>true if successfully disconnected. if return false, it may be caused by attempt to disconnect a non-session ticket.</returns>
        /// <exception cref="com.obrotro.wing.StaticEnvironmentException">fail to get StaticEnvironment</exception>
        /// <exception cref="com.obrotro.wing.TransportException"> fail to initiate a transport attempt</exception>
        /// <exception cref="com.obrotro.wing.ServerException"> if timeout or data size too large or limit exceeded.</exception>
        bool DisconnectSessions(Context env, IList<Ticket> tickets);
        
        /// <summary>
        /// Logoff tickets from a same session
        /// 1. Acquire ticket/sessionID from streamed app
        /// 2. Call ticket to get state
        /// 3. If state==active-"multi-session" and sessionID mark as multi-session , SRK  prohibited as SRK does not handle multi-sessions, porvide user with msg
        /// 4. If state==active-"sharedsession" then SRK prohibited due to EUEM so thrown exp to user
        /// 5. If state==disconnected then SRK is allowed and SRK logs user out. 
        /// </summary>
        /// <param name="env"> Staticenvironment</param>
        /// <param name="tickets">a list of ticket which is in the same session</param>
        /// <returns>true if successfully log off. if return false, it may be caused by attempt to log off a non-session ticket.</returns>
        /// <exception cref="com.obrotro.wing.StaticEnvironmentException">fail to get StaticEnvironment</exception>
        /// <exception cref="com.obrotro.wing.TransportException"> fail to initiate a transport attempt</exception>
        /// <exception cref="com.obrotro.wing.ServerException"> if timeout or data size too large or limit exceeded.</exception>
        bool LogoffSessions(Context env, IList<Ticket> tickets);

    }
}
