namespace Obrotro.DeliveryServices.Authentication.FormsProtocol
{
    /// <summary>
    /// Protocol string constants shared by the parser. Status and result values are compared
    /// ordinally, so their case and spelling must match the server's reply exactly.
    /// </summary>
    public class FormsElements
    {
        #region constants

        /// <summary>
        /// namespace for XML protocol
        /// </summary>
        public const string FormsProtocolXmlNamespaceV1 = "http://obrotro.com/authentication/response/1";
        /// <summary>
        /// content type for response
        /// </summary>
        public const string FormsProtocolContentType = "application/vnd.obrotro.authenticateresponse-1+xml";

        #region status
        /// <summary>
        /// Authentication started successfully.
        /// </summary>
        public const string StatusSuccess = "success";
        /// <summary>
        /// Authentication started successfully. Credentials included in
        /// authentication start request will be reordered by the server. Credentials
        /// not needed will also be ignored.
        /// </summary>
        public const string StatusErrorParamsNotExpected = "error-params-not-expected";
        /// <summary>
        /// Authentication couldn't be initiated because given sessionID
        /// no longer exists.
        /// </summary>
        public const string StatusErrorSessionInvalid = "error-sessionid-invalid";
        /// <summary>
        /// Authentication couldn't be initiated because Authenication service
        /// encountered an internal error.
        /// </summary>
        public const string StatusErrorInternalFailure = "error-internal-failure";
        /// <summary>
        /// Authentication couldn't initiated because of incorrectly formatted
        /// request.
        /// </summary>
        public const string StatusErrorBadRequest = "error-bad-request";
        #endregion 

        #region result
        /// <summary>
        /// Authentication was successfully completed
        /// </summary>
        public const string ResultSuccess = "success";
        /// <summary>
        /// Failed to authenticate
        /// </summary>
        public const string ResultFail = "fail";
        /// <summary>
        /// User cancelled the authentication
        /// </summary>
        public const string ResultCancelled = "cancelled";
        /// <summary>
        /// Compared against the Result element by IsMoreInfoResult. "success" is used both here and
        /// as a status value, but the two are read from different elements and never mix.
        /// </summary>
        public const string ResultMoreInfo = "more-info";
        /// <summary>
        /// User requested update credentials.
        /// </summary>
        public const string ResultUpdateCredentials = "update-credentials";
        #endregion

        #region credential types
        /// <summary>
        /// UI passed to client for display, neither UI or 
        /// authentication data should be returned.
        /// </summary>
        public const string CredentialTypeNone = "none";
        /// <summary>
        /// Credential type names as they appear in a Type element. The parser shown does not read
        /// them, so changing one alters only what callers compare against.
        /// </summary>
        public const string CredentialTypeUserName = "username";
        public const string CredentialTypeDomain = "domain";
        public const string CredentialTypePassword = "password";
        public const string CredentialTypeNewPassword = "newpassword";
        public const string CredentialTypePasscode = "passcode";
        public const string CredentialTypeSaveCredentials = "savecredentials";
        public const string CredentialTypeTextCredential = "textcredential";
        public const string CredentialTypeX509 = "x509";
        #endregion

        #region label types
        /// <summary>
        /// Element will not contain a label
        /// </summary>
        public const string LabelTypeNone = "none";
        /// <summary>
        /// Plain information text
        /// </summary>
        public const string LabelTypePlain = "plain";
        /// <summary>
        /// Use this as a heading type message.
        /// </summary>
        public const string LabelTypeHeading = "heading";
        /// <summary>
        /// Use this for an information message
        /// </summary>
        public const string LabelTypeInformation = "information";
        /// <summary>
        /// Use this for a warning message
        /// </summary>
        public const string LabelTypeWarning = "warning";
        /// <summary>
        /// Use this for an error message
        /// </summary>
        public const string LabelTypeError = "error";
        /// <summary>
        /// Use this for a confirmation message
        /// </summary>
        public const string LabelTypeConfirmation = "confirmation";
        /// <summary>
        /// Use this for an image message
        /// </summary>
        public const string LabelTypeImage = "image";
        #endregion
        #endregion
    }
}
