/*
 * Gathers the cluster service's event IDs, its logging category and its trace output in one static
 * class. The Trace methods forward to a single shared Tracer. Each Log method pairs one event ID
 * with a resource message and passes both, with the category, to the shared logging library as an
 * error entry. The Dump methods write the fields of a confirm request or a details response as
 * verbose traces, decoding any attached certificate bytes so that the certificate's identity
 * fields appear in the trace.
 */
using System;
using System.ComponentModel;

using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service.Properties;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
    /// <summary>
    /// The Class to log messages to the Windows event log and to tracing.
    /// </summary>
    [LoggingConstantsClass]
    public static class Logger
    {
        /// <summary>
        /// Source from which the messages originate.
        /// </summary>
        [LoggingCategory("Obrotro Cluster Service")]
        public const Int16 LoggingCategory = 2201;

        #region IDs

        /// <summary>
        /// Event IDs, sent with LoggingCategory as the code of each logged entry. Values 1 through
        /// 9 are each used by exactly one Log method below: 7 by LogAuthorizerTimeout and the rest
        /// by the exception loggers. An entry's ID therefore names the step that produced it.
        /// </summary>
        public const Int16 AuthorizationException = 1;
        public const Int16 GetDetailsException = 2;
        public const Int16 JoinerSetupException = 3;
        public const Int16 ConfirmSetupException = 4;
        public const Int16 CompleteSetupException = 5;
        public const Int16 CompleteSetupRollbackException = 6;
        public const Int16 CompleteSetupTimeout = 7;
        public const Int16 JoinerRemoveConfigurationException = 8;
        public const Int16 JoinerRemoveCertificateException = 9;

        #endregion

        #region Trace Wrapper Function

        /// <summary>
        /// One tracer for the whole class, created when the class is first used and shared by the
        /// Trace wrappers and every Dump method. Its name is the library prefix followed by
        /// ClusterService.
        /// </summary>
        private static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ClusterService");

        /// <summary>
        /// These wrappers pass msg and args straight through to the tracer. Callers give
        /// placeholders such as {0} with matching args, as ServiceHelper does with a hostname or a
        /// thumbprint.
        /// </summary>
        [Localizable(false)]
        public static void TraceError(string msg, params object[] args)
        {
            Tracer.WriteError(msg, args);
        }

        [Localizable(false)]
        public static void TraceInfo(string msg, params object[] args)
        {
            Tracer.WriteInformation(msg, args);
        }

        [Localizable(false)]
        public static void TraceVerbose(string msg, params object[] args)
        {
            Tracer.WriteVerbose(msg, args);
        }

        [Localizable(false)]
        public static void TraceWarning(string msg, params object[] args)
        {
            Tracer.WriteWarning(msg, args);
        }

        #endregion

        #region Logger Wrapper Functions
        /// <summary>
        /// Logs the exception during authorization request.
        /// </summary>
        public static void LogAuthorizationException(Exception ex)
        {
            // Each exception logger maps its step to one event ID and one resource message and
            // forwards them through LogException. Every entry is therefore logged as an error
            // under LoggingCategory with the exception attached.
            LogException(AuthorizationException, ex, Resources.ExceptionInAuthorization_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during get cluster detail request.
        /// </summary>
        public static void LogDetailsException(Exception ex)
        {
            LogException(GetDetailsException, ex, Resources.ExceptionInGetClusterDetails_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during joiner setup.
        /// </summary>
        public static void LogJoinerSetupException(Exception ex)
        {
            LogException(JoinerSetupException, ex, Resources.ExceptionInJoinerSetConfiguration_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during joiner remove configuration.
        /// </summary>
        public static void LogJoinerRemoveConfigurationException(Exception ex)
        {
            LogException(JoinerRemoveConfigurationException, ex, Resources.ExceptionInJoinerRemoveConfiguration_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during joiner remove certificate.
        /// </summary>
        public static void LogJoinerRemoveCertificateException(Exception ex)
        {
            LogException(JoinerRemoveCertificateException, ex, Resources.ExceptionInJoinerRemoveCertificate_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during join confirmation.
        /// </summary>
        public static void LogConfirmException(Exception ex)
        {
            LogException(ConfirmSetupException, ex, Resources.ExceptionInJoinerConfirmation_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during join complete.
        /// </summary>
        public static void LogCompleteException(Exception ex)
        {
            LogException(CompleteSetupException, ex, Resources.ExceptionInAuthorizerSetConfiguration_Error_LogMessage);
        }

        /// <summary>
        /// Logs the exception during authorizer roll back.
        /// </summary>
        public static void LogAuthorizerRollbackException(Exception ex)
        {
            LogException(CompleteSetupRollbackException, ex, Resources.ExceptionInAuthorizerSetConfigurationRollback_Error_LogMessage);
        }

        /// <summary>
        /// Logs the authorizer timeout
        /// </summary>
        public static void LogAuthorizerTimeout()
        {
            // This is written directly rather than through LogException because there is no
            // exception, so null takes its place. The global:: qualifier is needed because this
            // class is itself named Logger, and the bare name would resolve here, where there is
            // no LogMessage.
            global::Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(
                CompleteSetupTimeout,
                LoggingCategory,
                MessageType.Error,
                null,
                Resources.AuthorizerConfigurationTimeout_Error_LogMessage);
        }

        /// <summary>
        /// Shared by every exception logger. It fixes the category and MessageType.Error, so only
        /// the ID, the exception and the message vary from call to call.
        /// </summary>
        private static void LogException(Int16 code, Exception exception, string msg)
        {
            global::Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(code, LoggingCategory, MessageType.Error, exception, msg);
        }

        #endregion
        
        #region Dump Methods

        /// <summary>
        /// Dump the request for possible failure.
        /// </summary>
        /// <param name="clusterRequest">The cluster request to log</param>
        public static void DumpRequest(ClusterConfirmRequest clusterRequest)
        {
            // A null request writes nothing. Otherwise the joiner's hostname and setup status are
            // written first, then the certificate details.
            if (clusterRequest != null)
            {
                Tracer.WriteVerbose("Joiner Hostname: {0}", clusterRequest.Joiner.Hostname);
                Tracer.WriteVerbose("Joiner Setup Status: {0}", clusterRequest.JoinerStatus);

                // The certificate bytes may be null; DumpCertificate checks for that itself.
                DumpCertificate(clusterRequest.JoinerCertificate);
            }
        }

        /// <summary>
        /// Dump the response for possible failure
        /// </summary>
        /// <param name="clusterResponse">The cluster response to log</param>
        public static void DumpResponse(ClusterDetailsResponse clusterResponse)
        {
            // A null response writes nothing. The status lines come first, then the authorizer and
            // cluster identity and the selected IIS web site ID, and last the authorizer
            // certificate.
            if (clusterResponse != null)
            {
                Tracer.WriteVerbose("Status Message: {0}", clusterResponse.StatusMessage);
                Tracer.WriteVerbose("Status: {0}", clusterResponse.Status);

                Tracer.WriteVerbose("Authorizer Hostname: {0}", clusterResponse.AuthorizerHostName);
                Tracer.WriteVerbose("Authorizer Machine Name: {0}", clusterResponse.AuthorizerMachineName);
                Tracer.WriteVerbose("Cluster Address: {0}", clusterResponse.ClusterAddress);
                Tracer.WriteVerbose("Web Site Id: {0}", clusterResponse.SelectedIISWebSiteId);
                
                DumpCertificate(clusterResponse.AuthorizerCertificate);
            }
        }

        /// <summary>
        /// Dumps the certificate.
        /// </summary>
        /// <param name="certificateByte">The certificate byte.</param>
        private static void DumpCertificate(byte[] certificateByte)
        {
            // Null bytes are skipped before decoding, and the helper's result is checked too, so a
            // null certificate writes no lines. Only the thumbprint, friendly name and issued-by
            // and issued-to names are traced, never the raw bytes.
            if (certificateByte != null)
            {
                var cert = CertificateHelpers.GetCertificateFromRawData(certificateByte);

                if (cert != null)
                {
                    Tracer.WriteVerbose("Certificate Thumbprint: {0}", cert.Thumbprint);
                    Tracer.WriteVerbose("Certificate Friendly Name: {0}", cert.FriendlyName);
                    Tracer.WriteVerbose("Certificate Issued By: {0}", cert.IssuedBy);
                    Tracer.WriteVerbose("Certificate Issued To: {0}", cert.IssuedTo);
                }
            }
        }

        #endregion
    }
}
