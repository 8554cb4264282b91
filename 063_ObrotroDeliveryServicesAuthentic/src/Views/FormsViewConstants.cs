/*
 * ViewData keys and view names shared by FormsControllerBase, which writes the values, and the
 * view base classes, which read them back. If a key is changed on only one side, the view reads
 * null or an empty message array.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public static class FormsViewConstants
    {
        /// <summary>
        /// FailureView and CancelledView pass these names to ClearAndReturnView, so they must match
        /// the Failure and Cancelled pages.
        /// </summary>
        public const string FailureViewName = "Failure";
        public const string CancelledViewName = "Cancelled";
        public const string Localiser = "Localiser";
        public static readonly string PlatformKey = "Platform";
        public const string ApplicationRootUrl = "ApplicationRootURL";
        public static readonly string ActionUrlKey = "ActionUrl";
        public static readonly string CancelActionUrlKey = "CancelActionUrl";
        /// <summary>
        /// FormsViewBase.OnLoad copies this entry into Response.ContentType.
        /// </summary>
        public const string ContentType = "ContentType";
        public const string WarningMessages = "WarningMessages";
        public const string InfoMessages = "InfoMessages";
        public const string ErrorMessages = "ErrorMessages";
        public const string ClientResult = "ClientResult";
        public const string ClientStatus = "ClientStatus";
        public const string ClientLogMessage = "ClientLogMessage";
        public const string SaveCredentialsCheckBoxId = "saveCredentials";
    }
}
