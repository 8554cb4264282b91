using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService
{
    [GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class LogoutCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal LogoutCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
            base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public LogoutResult Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return ((LogoutResult)(results[0]));
            }
        }
    }
}
