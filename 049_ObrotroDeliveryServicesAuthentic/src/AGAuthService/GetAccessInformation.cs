using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService
{
    [GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class GetAccessInformationCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object [] results;

        internal GetAccessInformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
            base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public GetAccessInformationResult Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return ((GetAccessInformationResult)(results[0]));
            }
        }
    }

    [GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    public delegate void GetAccessInformationCompletedEventHandler(object sender, GetAccessInformationCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    public delegate void LogoutCompletedEventHandler(object sender, LogoutCompletedEventArgs e);
}
