using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers
{
    /// <summary>
    /// This challenges the plugin for authentication by issuing an HTTP 401 together with a WWW-Authenticate for the particular authentication method
    /// </summary>
    public class IssueChallengeActionResult : ActionResult
    {
        #region Constants

        /// <summary>
        /// A "yes" string value.
        /// </summary>
        private const string Yes = "yes";

        /// <summary>
        /// A "no" string value.
        /// </summary>
        private const string No = "no";

        /// <summary>
        /// The WWW-Authenticate header name.
        /// </summary>
        private const string AuthenticateChallengeHeaderName = "WWW-Authenticate";

        /// <summary>
        /// The header format that will be used to for the WWW-Authenticate header.
        /// </summary>
        private const string HeaderFormat = "{0} password_required=\"{1}\";logout_url=\"{2}\"";

        /// <summary>
        /// The default logout url
        /// </summary>
        public const string DefaultLogoutUrl = "AGBasic/Logout";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the IssueChallengeActionResult class.
        /// </summary>
        public IssueChallengeActionResult() : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IssueChallengeActionResult class.
        /// </summary>
        /// <param name="passwordRequired">A boolean value specifying if the password is required</param>
        public IssueChallengeActionResult(bool passwordRequired)
        {
            this.PasswordRequired = passwordRequired;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// A boolean value specifying if the password is required.
        /// </summary>
        public bool PasswordRequired
        {
            get;
            private set;
        }

        #endregion Properties

        #region Overrides of ActionResult

        /// <summary>
        /// Enables processing of the result of an action method by a custom type that inherits from <see cref="T:System.Web.Mvc.ActionResult"/> class.
        /// </summary>
        /// <param name="context">The context in which the result is executed. The context information includes the controller, HTTP content, request context, and route data.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            // A 401 with a WWW-Authenticate challenge tells the gateway plugin to send credentials
            // for this protocol.
            context.HttpContext.Response.StatusCode = 401;
            // Example header: GallaVik password_required="no";logout_url="AGBasic/Logout" when
            // PasswordRequired is false.
            context.HttpContext.Response.AddHeader(AuthenticateChallengeHeaderName, string.Format(HeaderFormat, GallaVikController.AuthenticationProtocolName, this.PasswordRequired ? Yes : No, DefaultLogoutUrl));
        }

        #endregion Overrides of ActionResult
    }
}
