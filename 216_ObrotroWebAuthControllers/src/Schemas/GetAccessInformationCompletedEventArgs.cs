/*
 * Carries the result of an asynchronous GetAccessInformation call; the base class keeps the error,
 * the cancelled flag and the user state, and the proxy supplies the results array.
 */
namespace Obrotro.Web.AuthControllers.Schemas {

    /// <summary>
    /// Outcome of AGAuthServiceProxy.GetAccessInformationAsync, in the shape wsdl generates for it.
    /// </summary>
    public class GetAccessInformationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private readonly object[] results;

        internal GetAccessInformationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetAccessInformationResult Result {
            get {
                // Throws instead of returning when the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                return ((GetAccessInformationResult)(this.results[0]));
            }
        }
    }
}
