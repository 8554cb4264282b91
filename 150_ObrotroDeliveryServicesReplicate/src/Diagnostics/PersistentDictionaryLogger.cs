/*
 * Records each replication event of the persistent dictionary twice: once as a line on the shared
 * dictionary tracer, and once as a coded entry in the Logger. Every entry goes under the same
 * category. Each public static method pairs one fixed event code with a message type (error,
 * warning or information). When it is given an exception, it hands the exception to the Logger
 * along with the text. The logged text comes from resource strings, formatted with the dictionary
 * name or node address where the method takes them. The replicated dictionary calls these methods
 * when it creates, opens, goes online or offline, faults, or checks security.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using PersistentDictionaryResources = Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Properties.Resources;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics
{
    [LoggingConstantsClass]
    public class PersistentDictionaryLogger
    {
        /// <summary>
        /// Every entry from this class is logged under this category number, so a category and code
        /// pair identifies one kind of event.
        /// </summary>
        [LoggingCategory("Persistent Dictionary")]
        public const Int16 PersistentDictionaryCategory = 2901;

        /// <summary>
        /// Codes 1 to 8 are distinct within the category, and each public method below uses exactly
        /// one of them.
        /// </summary>
        private const Int16 FailedToCreateReplicationChannelCode = 1;
        private const Int16 ReplicationOpenedCode = 2;
        private const Int16 ReplicationOnlineCode = 3;
        private const Int16 ReplicationOfflineCode = 4;
        private const Int16 FailedToOpenMeshCode = 5;
        private const Int16 NoReplicationAuthorizerCode = 6;
        /// <summary>
        /// ReplicationSecurityDisabled logs under this code, at warning level.
        /// </summary>
        private const Int16 ReplicationAuthorizationDisabledCode = 7;
        private const Int16 ReplicationFaultedCode = 8;

        public static void FailedToCreateReplicationChannel(Exception ex)
        {
            PersistentDictionaryTracer.Tracer.WriteError("Failed to create Persistent Dictionary replication channel: {0}", ex);

            // The exception travels with the entry, and the resource text is used as it is,
            // without formatting.
            Logger.LogMessage(FailedToCreateReplicationChannelCode,
                        PersistentDictionaryCategory,
                        MessageType.Error,
                        ex,
                        PersistentDictionaryResources.FailedToCreateReplicationChannel);
        }

        public static void ReplicationOpened(String dictionaryName, Uri address)
        {
            // Both the name and the address are formatted into the trace text before it is
            // written, so the trace line matches the logged entry.
            PersistentDictionaryTracer.Tracer.WriteVerbose(String.Format("{0} Persistent Dictionary replication node opened at: {1}", dictionaryName, address));

            Logger.LogMessage(ReplicationOpenedCode,
                        PersistentDictionaryCategory,
                        MessageType.Information,
                        null,
                        String.Format(PersistentDictionaryResources.ReplicationOpenedFormat, dictionaryName, address));
        }

        public static void ReplicationOnline(String dictionaryName)
        {
            // The dictionary name is passed as a format argument to the tracer and substituted
            // into the resource text separately.
            PersistentDictionaryTracer.Tracer.WriteVerbose("Persistent Dictionary replication node is On-line for {0}", dictionaryName);

            Logger.LogMessage(ReplicationOnlineCode,
                        PersistentDictionaryCategory,
                        MessageType.Information,
                        null,
                        String.Format(PersistentDictionaryResources.ReplicationOnline, dictionaryName));
        }

        public static void ReplicationOffline(String dictionaryName)
        {
            PersistentDictionaryTracer.Tracer.WriteWarning("Persistent Dictionary replication node is Off-line for {0}", dictionaryName);

            Logger.LogMessage(ReplicationOfflineCode,
                        PersistentDictionaryCategory,
                        MessageType.Warning,
                        null,
                        String.Format(PersistentDictionaryResources.ReplicationOffline, dictionaryName));
        }

        public static void ReplicationFaulted(String dictionaryName)
        {
            // This is logged as an error. The caller, OnFaulted, then aborts the node and
            // schedules a new start, except while the mesh is opening.
            PersistentDictionaryTracer.Tracer.WriteError("Persistent Dictionary replication node has faulted, RESTART {0}", dictionaryName);

            Logger.LogMessage(ReplicationFaultedCode,
                        PersistentDictionaryCategory,
                        MessageType.Error,
                        null,
                        String.Format(PersistentDictionaryResources.ReplicationFaulted, dictionaryName));
        }

        public static void FailedToOpenMesh(Exception ex)
        {
            // The exception text is formatted into the trace line, while the Logger receives the
            // exception itself with fixed resource text.
            PersistentDictionaryTracer.Tracer.WriteVerbose(String.Format("Failed to open Persistent Dictionary replication mesh: {0}", ex));

            Logger.LogMessage(FailedToOpenMeshCode,
                        PersistentDictionaryCategory,
                        MessageType.Error,
                        ex,
                        PersistentDictionaryResources.FailedToOpenMesh);
        }

        /// <summary>
        /// Demand calls this just before it throws SecurityAccessDeniedException, so each entry
        /// marks one refused call.
        /// </summary>
        public static void NoReplicationAuthorizer()
        {
            PersistentDictionaryTracer.Tracer.WriteVerbose("There is no Persistent Dictionary replication authorization, refuse connection");

            Logger.LogMessage(NoReplicationAuthorizerCode,
                        PersistentDictionaryCategory,
                        MessageType.Error,
                        null,
                        PersistentDictionaryResources.NoReplicationAuthorizer);
        }

        /// <summary>
        /// InitialiseReplication calls this once per dictionary when the endpoint's authentication
        /// mode is none.
        /// </summary>
        public static void ReplicationSecurityDisabled()
        {
            PersistentDictionaryTracer.Tracer.WriteWarning("Security has been disabled for replicating the Persistent Dictionary entries");

            Logger.LogMessage(ReplicationAuthorizationDisabledCode,
                        PersistentDictionaryCategory,
                        MessageType.Warning,
                        null,
                        PersistentDictionaryResources.ReplicationSecurityDisabled);
        }
    }
}
