/*
 * Holds constants for the admin protocol: a major and minor version, and the error-id strings that
 * ChangePasswordTransaction maps to exception keys.
 */
namespace Private.XML_Protocols.xmlclient.transactions.admin
{
    using System;

    public class AdminDtd
    {
        public static readonly int currentVersionMajor = 5;
        public static readonly int currentVersionMinor = 4;

        public static readonly String ErrorId_old_password_invalid = "old-password-invalid";
        public static readonly String ErrorId_new_password_invalid = "new-password-invalid";
        public static readonly String ErrorId_operation_failed = "operation-failed";
        public static readonly String ErrorId_failed_consistency_check = "failed-consistency-check";
    }
}
