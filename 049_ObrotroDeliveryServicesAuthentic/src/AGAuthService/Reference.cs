namespace Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.ComponentModel;
    using System.Diagnostics;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AuthenticationServiceSoap", Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Result))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    public partial class AuthenticationServiceSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetAccessInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogoutOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public AuthenticationServiceSoap() {
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public event GetAccessInformationCompletedEventHandler GetAccessInformationCompleted;
        
        /// <remarks/>
        public event LogoutCompletedEventHandler LogoutCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0/GetAccessInformati" +
            "on", RequestNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", ResponseNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetAccessInformationResult GetAccessInformation(string sessionId, string username, string domain) {
            object[] results = this.Invoke("GetAccessInformation", new object[] {
                        sessionId,
                        username,
                        domain});
            return ((GetAccessInformationResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccessInformationAsync(string sessionId, string username, string domain) {
            this.GetAccessInformationAsync(sessionId, username, domain, null);
        }
        
        /// <remarks/>
        public void GetAccessInformationAsync(string sessionId, string username, string domain, object userState) {
            if ((this.GetAccessInformationOperationCompleted == null)) {
                this.GetAccessInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccessInformationOperationCompleted);
            }
            this.InvokeAsync("GetAccessInformation", new object[] {
                        sessionId,
                        username,
                        domain}, this.GetAccessInformationOperationCompleted, userState);
        }
        
        private void OnGetAccessInformationOperationCompleted(object arg) {
            if ((this.GetAccessInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccessInformationCompleted(this, new GetAccessInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0/Logout", RequestNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", ResponseNamespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogoutResult Logout(string sessionId, string username, string domain) {
            object[] results = this.Invoke("Logout", new object[] {
                        sessionId,
                        username,
                        domain});
            return ((LogoutResult)(results[0]));
        }
        
        /// <remarks/>
        public void LogoutAsync(string sessionId, string username, string domain) {
            this.LogoutAsync(sessionId, username, domain, null);
        }
        
        /// <remarks/>
        public void LogoutAsync(string sessionId, string username, string domain, object userState) {
            if ((this.LogoutOperationCompleted == null)) {
                this.LogoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogoutOperationCompleted);
            }
            this.InvokeAsync("Logout", new object[] {
                        sessionId,
                        username,
                        domain}, this.LogoutOperationCompleted, userState);
        }
        
        private void OnLogoutOperationCompleted(object arg) {
            if ((this.LogoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogoutCompleted(this, new LogoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LogoutResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAccessInformationResult))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public abstract partial class Result {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public partial class GetAccessInformationResult : Result {
        
        private int statusCodeField;
        
        private string statusStringField;
        
        private string clientAddressField;
        
        private string farmNameField;
        
        private string farmIdField;
        
        private string mpsAccessModeField;
        
        private string mpsClientNameField;
        
        private string[] smartAccessConditionsField;
        
        private string sSLProxyHostField;
        
        /// <remarks/>
        public int StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string StatusString {
            get {
                return this.statusStringField;
            }
            set {
                this.statusStringField = value;
            }
        }
        
        /// <remarks/>
        public string ClientAddress {
            get {
                return this.clientAddressField;
            }
            set {
                this.clientAddressField = value;
            }
        }
        
        /// <remarks/>
        public string FarmName {
            get {
                return this.farmNameField;
            }
            set {
                this.farmNameField = value;
            }
        }
        
        /// <remarks/>
        public string FarmId {
            get {
                return this.farmIdField;
            }
            set {
                this.farmIdField = value;
            }
        }
        
        /// <remarks/>
        public string MpsAccessMode {
            get {
                return this.mpsAccessModeField;
            }
            set {
                this.mpsAccessModeField = value;
            }
        }
        
        /// <remarks/>
        public string MpsClientName {
            get {
                return this.mpsClientNameField;
            }
            set {
                this.mpsClientNameField = value;
            }
        }
        
        /// <remarks/>
        public string[] SmartAccessConditions {
            get {
                return this.smartAccessConditionsField;
            }
            set {
                this.smartAccessConditionsField = value;
            }
        }

        /// <remarks/>
        public string SSLProxyHost {
            get {
                return this.sSLProxyHostField;
            }
            set {
                this.sSLProxyHostField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0")]
    public partial class LogoutResult : Result {
        
        private int statusCodeField;
        
        private string statusStringField;
        
        /// <remarks/>
        public int StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string StatusString {
            get {
                return this.statusStringField;
            }
            set {
                this.statusStringField = value;
            }
        }
    }
}
