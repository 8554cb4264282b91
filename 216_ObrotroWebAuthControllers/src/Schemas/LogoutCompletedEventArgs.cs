/*
 * Carries the result of an asynchronous Logout call; the base class keeps the error, the cancelled
 * flag and the user state beside the proxy's results array.
 */
namespace Obrotro.Web.AuthControllers.Schemas {

    /// <summary>
    /// Outcome of AGAuthServiceProxy.LogoutAsync, in the shape wsdl generates for it.
    /// </summary>
    public class LogoutCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private readonly object[] results;

        internal LogoutCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public LogoutResult Result {
            get {
                // Throws instead of returning when the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                return ((LogoutResult)(this.results[0]));
            }
        }
    }
}
