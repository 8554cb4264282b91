/*
 * Message identifiers built by prefixing each key with a shared bundle name. ExplicitBL uses some
 * of them as exception messages, such as InvalidAuthenticationState and ChangePasswordFailed.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Descriptions of Exceptions and Messages used by the Explicit Authentication Service
    /// </summary>
    public class ExplicitCoreMessages
    {
        /// <summary>
        /// Every other field is built from this prefix in its initializer. Static fields initialize
        /// in textual order, so this one must stay declared first or the others would get no
        /// prefix.
        /// </summary>
        public static readonly String ResourceBundle = "ExplicitCore:";
        public static readonly String NoFarmsResponded = ResourceBundle + "NoFarmsResponded";
        public static readonly String AuthenticationFailure = ResourceBundle + "AuthenticationFailure";
        public static readonly String InvalidAuthenticationState = ResourceBundle + "InvalidAuthenticationState";
        public static readonly String ChangePasswordFailed = ResourceBundle + "ChangePasswordFailed";
        public static readonly String Failed = ResourceBundle + "Failed";
        /// <summary>
        /// Field names do not always match their key suffixes (BlankUserName maps to
        /// FailedBlankUsername), so search by key text when tracing a message.
        /// </summary>
        public static readonly String BlankUserName = ResourceBundle + "FailedBlankUsername";
        public static readonly String InvalidDomain = ResourceBundle + "FailedInvalidDomain";
        public static readonly String MissingDomain = ResourceBundle + "FailedMissingDomain";
        public static readonly String InvalidCredentialFormat = ResourceBundle + "FailedInvalidCredentialFormat";
        public static readonly String OldNotMeetComplexity = ResourceBundle + "FailedPasswordComplexity";
        public static readonly String NewNotMeetComplexity = ResourceBundle + "FailedNewPasswordComplexity";

    }
}
