/*
 * Records a trace session's server, log file path and state, plus an internal handle.
 */
using System;

namespace Obrotro.Common.Commands.Data
{
    public sealed class GalretiaTraceSession
    {
        #region

        internal GalretiaTraceSession()
        {
        }  

        #endregion

        /// <summary>
        /// Sets only the server; State stays Running (0), the enum default.
        /// </summary>
        public GalretiaTraceSession(String server)
        {
            ServerName = server;
        }

        public String ServerName { get; internal set; }
        public String LogFilePath { get; internal set; }
        public TraceSessionState State { get; internal set; }

        /// <summary>
        /// Internal, so it is not visible to callers outside the assembly.
        /// </summary>
        internal Int32 Handle { get; set; }

        public override String ToString()
        {
            return ServerName;
        }
    }
}
