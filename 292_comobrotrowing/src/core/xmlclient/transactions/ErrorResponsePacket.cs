/*
 * Turns an error id from an XML service reply into a typed client exception and throws it. A
 * static table, filled once by the static constructor, maps each known id to an exception type and
 * an exception error id. Some ids produce TransactionStatusException and some produce
 * WireException. handleError looks the id up through findMatchingException, builds the exception,
 * stamps it with the request class and the original id, and throws it. An id missing from the
 * table becomes a generic WireException.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.transactions.machinecontrol;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Private.Logging;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public class ErrorResponsePacket
    {
        /// <summary>
        /// Keyed by the raw error id as it arrives in the reply. Keys are compared
        /// case-sensitively, because the dictionary is built with the default comparer.
        /// </summary>
        private static readonly Dictionary<String, ExceptionInfo> errorConversionMap;

        /// <summary>
        /// Runs once, before the first use of the class. Entries are added by indexer assignment,
        /// so a key registered twice keeps the mapping from the later call. The order of these
        /// calls therefore decides the result for any shared id.
        /// </summary>
        static ErrorResponsePacket()
        {
            errorConversionMap = new Dictionary<string, ExceptionInfo>();

            addTSExceptionMapping("failed-credentials", "CharlotteErrorBadCredentials");
            addTSExceptionMapping("unspecified", "CharlotteErrorUnspecified");
            addTSExceptionMapping("invalid-logon-hours", "CharlotteErrorInvalidLogonHours");
            addTSExceptionMapping("account-disabled", "CharlotteErrorAccountDisabled");
            addTSExceptionMapping("account-locked-out", "CharlotteErrorAccountLockedOut");
            addTSExceptionMapping("no-alt-address", "CharlotteErrorNoAlternateAddress");
            addTSExceptionMapping("must-change-credentials", "CharlotteErrorCredentialsMustChange");
            addTSExceptionMapping("expired-credentials", "CharlotteErrorCredentialsExpired");
            addTSExceptionMapping("host-unreachable", "CharlotteAppHostUnreachable");
            addTSExceptionMapping("not-trusted", "WorkspaceControlNotTrusted");
            addTSExceptionMapping("not-licensed", "NotLicensed");
            addTSExceptionMapping("disallowed", "Disallowed");
            addTSExceptionMapping("mfserver-overloaded", "CharlotteMFServerOverloaded");
            addTSExceptionMapping("ticketing-disabled", "TicketingDisabled");
            addTSExceptionMapping("retry-required", "RetryRequired");
            addTSExceptionMapping("active-session-limit-reached", "ActiveSessionLimitReached");
            addTSExceptionMapping("unsupported-address-type", "UnsupportedAddressType");
            addTSExceptionMapping("no-available-workstation", "NoAvailableWorkstation");
            addTSExceptionMapping("connection-refused", "ConnectionRefused");
            addTSExceptionMapping("sid-enumeration-denied", "SidEnumerationDenied");
            addTSExceptionMapping("sid-enumeration-failed", "SidEnumerationFailed");
            addTSExceptionMapping("workstation-in-maintenance", "WorkstationInMaintenance");
            addTSExceptionMapping("not-found", "UserNotFound");
            addTSExceptionMapping("unsupported-client-type", "UnsupportedClientType");
            addTSExceptionMapping("resource-unavailable", "ResourceUnavailable");

            // Machine-control ids come from MachineControlDtd constants, and they map to
            // TransactionStatusException like the generic ids above.
            addTSExceptionMapping(MachineControlDtd.ErrorId_not_permitted, "OperationNotPermitted");
            addTSExceptionMapping(MachineControlDtd.ErrorId_not_supported, "OperationNotSupported");
            addTSExceptionMapping(MachineControlDtd.ErrorId_no_machine, "NoMachineFoundForUser");
            addTSExceptionMapping(MachineControlDtd.ErrorId_not_found, "ResourceNotFound");
            addTSExceptionMapping(MachineControlDtd.ErrorId_operation_in_progress, "OperationInProgress");
            addTSExceptionMapping(MachineControlDtd.ErrorId_timed_out, "ServerTimedOut");

            addTSExceptionMapping(MachineControlDtd.ErrorId_in_maintenance_mode, "WorkstationInMaintenancePowerOff");

            addTSExceptionMapping(MachineControlDtd.ErrorId_access_denied, "AccessDeniedToUser");

            // These ids map to WireException, and the value is one of WireException's own error-id
            // constants rather than a plain name.
            addWireExceptionMapping("no-server", WireException.ErrorId_CharlotteErrorNoServerAvailable);
            addWireExceptionMapping("version-mismatch", WireException.ErrorId_CharlotteErrorVersionMismatch);
            addWireExceptionMapping("bad-request", WireException.ErrorId_CharlotteErrorBadRequest);
            addWireExceptionMapping("parser-error", WireException.ErrorId_CharlotteErrorParserError);
            addWireExceptionMapping("service-unavailable", WireException.ErrorId_CharlotteErrorServiceUnavailable);

        }

        /// <summary>
        /// Pairs the exception type to build with the error id passed to its constructor. Both are
        /// fixed once the entry is added to the table.
        /// </summary>
        private class ExceptionInfo
        {
            public Type ExceptionClass { get; private set; }
            public String ExceptionId { get; private set; }

            public ExceptionInfo(Type exceptionClass, string exceptionId)
            {
                ExceptionClass = exceptionClass;
                ExceptionId = exceptionId;
            }
        }

        //  We convert this XmlServiceErrorInfo to an exception and throw it outside.
        public static void handleError(XmlServiceErrorInfo errorInfo)
        {
            // The method never returns normally. Every path ends in the throw below, and callers
            // rely on that to abort the transaction.
            WingTraceHelper.NetworkTracer.WriteInformation("{0}: errorId = {1}, requestClass = {2}", typeof(ErrorResponsePacket).Name, errorInfo.ErrorId, errorInfo.RequestClass);
            XmlClientException e = findMatchingException(errorInfo);
            e.RequestClass = errorInfo.RequestClass;
            throw e;
        }

        /// <summary>
        /// Example: the id "no-server" finds a WireException entry, giving new
        /// WireException(ErrorId_CharlotteErrorNoServerAvailable, "no-server"). An unknown id such
        /// as "foo" finds nothing, giving WireException(ErrorId_CharlotteErrorOther, "foo").
        /// </summary>
        private static XmlClientException findMatchingException(XmlServiceErrorInfo errorInfo)
        {
            XmlClientException clientException;
            ExceptionInfo exceptionInfo = null;
            // Dictionary.TryGetValue throws on a null key. A null ErrorId therefore skips the
            // lookup and falls through to the generic WireException, which carries a null detail.
            if (errorInfo.ErrorId != null)
            {
                //c# Contract: TryGetValue. If the key is found TryGetValue returns true and sets the value of the value.
                errorConversionMap.TryGetValue(errorInfo.ErrorId, out exceptionInfo);
            }

            if (exceptionInfo == null)
            {
                // Unknown error ids map to a generic wire exception.
                clientException = new WireException(WireException.ErrorId_CharlotteErrorOther, errorInfo.ErrorId);
            }
            else if (exceptionInfo.ExceptionClass.Equals(typeof(WireException)))
            {
                // The raw XML id is passed as the second argument, so it appears in the exception
                // as detail beside the mapped id.
                clientException = new WireException(exceptionInfo.ExceptionId, errorInfo.ErrorId);
            }
            else
            {
                // TransactionStatusException gets the whole errorInfo, including any internal
                // error type and value set by subclasses, not just the id.
                clientException = new TransactionStatusException(exceptionInfo.ExceptionId, errorInfo);
            }

            // Set the originating Xmlerror.
            clientException.XmlErrorId = errorInfo.ErrorId;

            return clientException;
        }

        /// <summary>
        /// Uses indexer assignment rather than Add, so registering an existing key replaces it
        /// instead of throwing.
        /// </summary>
        private static void addWireExceptionMapping(String xmlErrorId, String exceptionErrorId)
        {
            errorConversionMap[xmlErrorId] = new ExceptionInfo(typeof(WireException), exceptionErrorId);
        }

        /// <summary>
        /// Same overwrite rule as addWireExceptionMapping, with TransactionStatusException as the
        /// target type.
        /// </summary>
        private static void addTSExceptionMapping(String xmlErrorId, String exceptionErrorId)
        {
            errorConversionMap[xmlErrorId] = new ExceptionInfo(typeof(TransactionStatusException), exceptionErrorId);
        }
    }
}
