namespace Private.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class XmlClientResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal XmlClientResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Private.Properties.XmlClientResources", typeof(XmlClientResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ObrotroHttpStream_PooledSocketDestroyed {
            get {
                return ResourceManager.GetString("ObrotroHttpStream.PooledSocketDestroyed", resourceCulture);
            }
        }
        
        internal static string CtxTransactionTransport_UnexpectedClosedConnection {
            get {
                return ResourceManager.GetString("CtxTransactionTransport.UnexpectedClosedConnection", resourceCulture);
            }
        }
        
        internal static string STAClientImpl_AllSTAsFailed {
            get {
                return ResourceManager.GetString("STAClientImpl.AllSTAsFailed", resourceCulture);
            }
        }
        
        internal static string STAClientImpl_BadTicket {
            get {
                return ResourceManager.GetString("STAClientImpl.BadTicket", resourceCulture);
            }
        }
        
        internal static string STAClientImpl_InvalidSTAAddress {
            get {
                return ResourceManager.GetString("STAClientImpl.InvalidSTAAddress", resourceCulture);
            }
        }
        
        internal static string STAClientImpl_STAFailed {
            get {
                return ResourceManager.GetString("STAClientImpl.STAFailed", resourceCulture);
            }
        }
        
        internal static string STAClientImpl_V4TicketsNotSupported {
            get {
                return ResourceManager.GetString("STAClientImpl.V4TicketsNotSupported", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ChangePasswordConsistencyCheck {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordConsistencyCheck", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ChangePasswordFailed {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordFailed", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ChangePasswordNewInvalid {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordNewInvalid", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ChangePasswordOldInvalid {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordOldInvalid", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteAppHostUnreachable {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteAppHostUnreachable", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorAccountDisabled {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorAccountDisabled", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorAccountLockedOut {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorAccountLockedOut", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorBadCredentials {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorBadCredentials", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorCredentialsExpired {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorCredentialsExpired", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorCredentialsMustChange {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorCredentialsMustChange", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorInvalidLogonHours {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorInvalidLogonHours", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorNoAlternateAddress {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorNoAlternateAddress", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteErrorUnspecified {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorUnspecified", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_CharlotteMFServerOverloaded {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteMFServerOverloaded", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ConnectionRefused {
            get {
                return ResourceManager.GetString("TransactionStatusException.ConnectionRefused", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_IMAError {
            get {
                return ResourceManager.GetString("TransactionStatusException.IMAError", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_NoAvailableWorkstation {
            get {
                return ResourceManager.GetString("TransactionStatusException.NoAvailableWorkstation", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_NotLicensed {
            get {
                return ResourceManager.GetString("TransactionStatusException.NotLicensed", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_NotRegistered {
            get {
                return ResourceManager.GetString("TransactionStatusException.NotRegistered", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_OperationNotSupported {
            get {
                return ResourceManager.GetString("TransactionStatusException.OperationNotSupported", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_ServerTimedOut {
            get {
                return ResourceManager.GetString("TransactionStatusException.ServerTimedOut", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_SidEnumerationDenied {
            get {
                return ResourceManager.GetString("TransactionStatusException.SidEnumerationDenied", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_SidEnumerationFailed {
            get {
                return ResourceManager.GetString("TransactionStatusException.SidEnumerationFailed", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_TicketingDisabled {
            get {
                return ResourceManager.GetString("TransactionStatusException.TicketingDisabled", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_UnsupportedAddressType {
            get {
                return ResourceManager.GetString("TransactionStatusException.UnsupportedAddressType", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_UserNotFound {
            get {
                return ResourceManager.GetString("TransactionStatusException.UserNotFound", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_WorkspaceControlNotTrusted {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkspaceControlNotTrusted", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_WorkstationInMaintenance {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkstationInMaintenance", resourceCulture);
            }
        }
        
        internal static string TransactionStatusException_WorkstationInMaintenancePowerOff {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkstationInMaintenancePowerOff", resourceCulture);
            }
        }
        
        internal static string WireException_BadCharlotteSyntax {
            get {
                return ResourceManager.GetString("WireException.BadCharlotteSyntax", resourceCulture);
            }
        }
        
        internal static string WireException_BadHTTPSyntax {
            get {
                return ResourceManager.GetString("WireException.BadHTTPSyntax", resourceCulture);
            }
        }
        
        internal static string WireException_CapabilityNotSupported {
            get {
                return ResourceManager.GetString("WireException.CapabilityNotSupported", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorBadRequest {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorBadRequest", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorNoServerAvailable {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorNoServerAvailable", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorOther {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorOther", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorParserError {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorParserError", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorServiceUnavailable {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorServiceUnavailable", resourceCulture);
            }
        }
        
        internal static string WireException_CharlotteErrorVersionMismatch {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorVersionMismatch", resourceCulture);
            }
        }
        
        internal static string WireException_ConnectionFailedSsl {
            get {
                return ResourceManager.GetString("WireException.ConnectionFailedSsl", resourceCulture);
            }
        }
        
        internal static string WireException_ConnectionRefused {
            get {
                return ResourceManager.GetString("WireException.ConnectionRefused", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket404 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket404", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket405 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket405", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket406 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket406", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket409 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket409", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket411 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket411", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket413 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket413", resourceCulture);
            }
        }
        
        internal static string WireException_HttpErrorPacket503 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket503", resourceCulture);
            }
        }
        
        internal static string WireException_NFuseServerLowerVersion {
            get {
                return ResourceManager.GetString("WireException.NFuseServerLowerVersion", resourceCulture);
            }
        }
        
        internal static string WireException_PrematurePacketEnd {
            get {
                return ResourceManager.GetString("WireException.PrematurePacketEnd", resourceCulture);
            }
        }
        
        internal static string WireException_ServerReadError {
            get {
                return ResourceManager.GetString("WireException.ServerReadError", resourceCulture);
            }
        }
        
        internal static string WireException_ServerReadErrorSsl {
            get {
                return ResourceManager.GetString("WireException.ServerReadErrorSsl", resourceCulture);
            }
        }
        
        internal static string WireException_ServerWriteError {
            get {
                return ResourceManager.GetString("WireException.ServerWriteError", resourceCulture);
            }
        }
        
        internal static string WireException_SocksErrorGeneralError {
            get {
                return ResourceManager.GetString("WireException.SocksErrorGeneralError", resourceCulture);
            }
        }
        
        internal static string WireException_SslErrorGeneralError {
            get {
                return ResourceManager.GetString("WireException.SslErrorGeneralError", resourceCulture);
            }
        }
        
        internal static string WireException_UnknownHost {
            get {
                return ResourceManager.GetString("WireException.UnknownHost", resourceCulture);
            }
        }
        
        internal static string WireException_UnknownRelayServer {
            get {
                return ResourceManager.GetString("WireException.UnknownRelayServer", resourceCulture);
            }
        }
        
        internal static string WireException_XmlParserErrorBadXml {
            get {
                return ResourceManager.GetString("WireException.XmlParserErrorBadXml", resourceCulture);
            }
        }
        
        internal static string WireException_XmlParserErrorGeneric {
            get {
                return ResourceManager.GetString("WireException.XmlParserErrorGeneric", resourceCulture);
            }
        }
    }
}
