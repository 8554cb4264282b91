/*
 * Picks the transport that carries transactions, and an explicit override wins over the automatic
 * choice. A transport set through setTransactionTransport is shared by all later calls. Otherwise
 * each call builds a new one: the .NET HTTP transport when requested or when socket permission is
 * missing, and the Ctx transport in all other cases. Socket permission is probed once, in the
 * static constructor.
 */
using System.Configuration;
using System.Net;
using System.Security;
using System.Security.Permissions;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public static class TransactionTransportSwitch
    {
        #region Fields

        private static TransactionTransport trTransport;
        /// <summary>
        /// Starts true and is cleared only if the one-time Demand in the static constructor fails.
        /// </summary>
        private static readonly bool hasSocketPermission = true;
        #endregion

        #region SocketPermission detection
        static
        TransactionTransportSwitch()
        {
            try
            {
                SocketPermission test = new SocketPermission(PermissionState.Unrestricted);
                // Demand throws SecurityException when any caller on the stack lacks unrestricted
                // socket access.
                test.Demand();
            }
            catch (SecurityException)
            {
                hasSocketPermission = false;
            }
        }

        /// <summary>
        /// Only the presence of the key counts, so any value, even one that reads as false, turns
        /// the override on.
        /// </summary>
        private static readonly bool overrideSocketPermissionDetection = ConfigurationManager.AppSettings["OVERRIDE_SOCKET_PERMISSION_DETECTION"] != null;

        #endregion



        /// <summary>
        /// Overrides the transaction transport to use.
        /// </summary>
        /// 
        /// <param name="transactonTransport">The transacton transport.</param>
        ///
        
        public static void setTransactionTransport(TransactionTransport transactonTransport)
        {
            // The value stays in place for all later calls, and setting null restores the
            // automatic choice in getTransactionTransport.
            trTransport	= transactonTransport;
        }

        internal static TransactionTransport getTransactionTransport(bool useDotNetHttp)
        {
            if (trTransport != null)
            {
                return trTransport;
            }

            // use .Net HTTP when requested. Only check for socket permission when .Net HTTP is explicitly off.
            
            if(useDotNetHttp)
            {
                WingTraceHelper.NetworkTracer.WriteInformation(
                        "TransactionTransport: using DotNetTransactionTransport(true)");
                return new DotNetTransactionTransport(true);
            }

            // Reached only when useDotNetHttp is false; with the override key set,
            // CtxTransactionTransport is used even without socket permission.
            if (!hasSocketPermission && !overrideSocketPermissionDetection)
            {
                // if .Net HTTP is off and no socket permission, force to use .Net HTTP stack
                WingTraceHelper.NetworkTracer.WriteInformation(
                        "TransactionTransport: using DotNetTransactionTransport(false)");
                return new DotNetTransactionTransport(false);
            }
            
            WingTraceHelper.NetworkTracer.WriteInformation(
                        "TransactionTransport: using CtxTransactionTransport");
		    return new CtxTransactionTransport();

        }

    }

}
