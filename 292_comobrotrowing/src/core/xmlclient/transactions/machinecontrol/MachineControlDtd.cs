/*
 * Holds the machine control protocol version passed to its marshaller and the error-id strings
 * that ErrorResponsePacket uses as table keys.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.machinecontrol {
    public class MachineControlDtd {
    // Major version always uses numbers 1, 2, 3, ...
#pragma warning disable 1591
        public static readonly int currentVersionMajor = 1;
        public static readonly int currentVersionMinor = 0;

        // Error-ids that may come from the Machine Control Protocol Lib.
        public static readonly string ErrorId_not_permitted  = "not-permitted";
        public static readonly string ErrorId_not_supported  = "not-supported";
        public static readonly string ErrorId_no_machine     = "no-machine";
        /// <summary>
        /// ErrorResponsePacket registers this key after its generic "not-found" entry, so the later
        /// machine-control mapping is the one kept.
        /// </summary>
        public static readonly string ErrorId_not_found      = "not-found";

        public static readonly string ErrorId_operation_in_progress = "operation-in-progress";
        public static readonly string ErrorId_in_maintenance_mode    = "in-maintenance-mode";
        public static readonly string ErrorId_timed_out = "timed-out";
        public static readonly string ErrorId_access_denied = "access-denied";
#pragma warning restore 1591
    }
}
