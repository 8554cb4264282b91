namespace Obrotro.GroupPolicy.Filters.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3463.22465")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings {

        private static global::System.Resources.ResourceManager _resourceManager;

        private static global::System.Globalization.CultureInfo _culture;

        private Strings() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Filters.Resources.Strings", typeof(Strings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }

        /// <summary>
        /// Replacement for string.Format that uses the culture specified by Culture rather than the current culture.
        /// </summary>
        public static string Format(string format, params object[] args) {
            return string.Format(_culture, format, args);
        }

        /// <summary>
        ///   Looks up a localized string similar to Allow.
        /// </summary>
        public static string Allow {
            get {
                return Raw.Allow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deny.
        /// </summary>
        public static string Deny {
            get {
                return Raw.Deny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The filter must have a name..
        /// </summary>
        public static string ErrorNoName {
            get {
                return Raw.ErrorNoName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The filter name cannot contain any of the following characters: {0}.
        /// </summary>
        public static string ErrorInvalidName(string invalidChars) {
            return Format(Raw.ErrorInvalidName, invalidChars);
        }

        /// <summary>
        ///   Looks up a localized string similar to Access Control.
        /// </summary>
        public static string AccessControlFilterName {
            get {
                return Raw.AccessControlFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on the access control conditions through which a client is connecting..
        /// </summary>
        public static string AccessControlFilterExplanation {
            get {
                return Raw.AccessControlFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify an Access Gateway farm name and access condition, or choose to connect without Access Gateway..
        /// </summary>
        public static string AccessControlErrorNoAG {
            get {
                return Raw.AccessControlErrorNoAG;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The Access Gateway farm name is not valid..
        /// </summary>
        public static string AccessControlErrorFarmNameInvalid {
            get {
                return Raw.AccessControlErrorFarmNameInvalid;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The access condition is not valid..
        /// </summary>
        public static string AccessControlErrorConditionInvalid {
            get {
                return Raw.AccessControlErrorConditionInvalid;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Without Access Gateway.
        /// </summary>
        public static string AccessControlWithoutAG {
            get {
                return Raw.AccessControlWithoutAG;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Farm: {0}, condition: {1}.
        /// </summary>
        public static string AccessControlSummary(string farm, string condition) {
            return Format(Raw.AccessControlSummary, farm, condition);
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string AccessControlSynopsis(string mode, string value) {
            return Format(Raw.AccessControlSynopsis, mode, value);
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} connections through access control: {1}.
        /// </summary>
        public static string AccessControlDescription {
            get {
                return Raw.AccessControlDescription;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection through Access Gateway farm {0} with condition {1}.
        /// </summary>
        public static string AccessControlReportingWithAllow {
            get {
                return Raw.AccessControlReportingWithAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection not through Access Gateway farm {0} with condition {1}.
        /// </summary>
        public static string AccessControlReportingWithDeny {
            get {
                return Raw.AccessControlReportingWithDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection without Access Gateway.
        /// </summary>
        public static string AccessControlReportingWithoutAllow {
            get {
                return Raw.AccessControlReportingWithoutAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection through Access Gateway.
        /// </summary>
        public static string AccessControlReportingWithoutDeny {
            get {
                return Raw.AccessControlReportingWithoutDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection matched Access Gateway farm {0} and condition {1}..
        /// </summary>
        public static string AccessControlWithTrueReportResult {
            get {
                return Raw.AccessControlWithTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection did not match Access Gateway farm {0} and condition {1}..
        /// </summary>
        public static string AccessControlWithFalseReportResult {
            get {
                return Raw.AccessControlWithFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was made without Access Gateway..
        /// </summary>
        public static string AccessControlWithoutTrueReportResult {
            get {
                return Raw.AccessControlWithoutTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was made through Access Gateway..
        /// </summary>
        public static string AccessControlWithoutFalseReportResult {
            get {
                return Raw.AccessControlWithoutFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Branch Repeater.
        /// </summary>
        public static string BranchRepeaterFilterName {
            get {
                return Raw.BranchRepeaterFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on whether or not a user session is launched through Branch Repeater..
        /// </summary>
        public static string BranchRepeaterFilterExplanation {
            get {
                return Raw.BranchRepeaterFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connections with Branch Repeater.
        /// </summary>
        public static string BranchRepeaterWithBR {
            get {
                return Raw.BranchRepeaterWithBR;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connections without Branch Repeater.
        /// </summary>
        public static string BranchRepeaterWithoutBR {
            get {
                return Raw.BranchRepeaterWithoutBR;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection through Branch Repeater.
        /// </summary>
        public static string BranchRepeaterReportingWith {
            get {
                return Raw.BranchRepeaterReportingWith;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection without Branch Repeater.
        /// </summary>
        public static string BranchRepeaterReportingWithout {
            get {
                return Raw.BranchRepeaterReportingWithout;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was made through Branch Repeater..
        /// </summary>
        public static string BranchRepeaterWithTrueReportResult {
            get {
                return Raw.BranchRepeaterWithTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was not made through Branch Repeater..
        /// </summary>
        public static string BranchRepeaterWithFalseReportResult {
            get {
                return Raw.BranchRepeaterWithFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was made without Branch Repeater..
        /// </summary>
        public static string BranchRepeaterWithoutTrueReportResult {
            get {
                return Raw.BranchRepeaterWithoutTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection was made through Branch Repeater..
        /// </summary>
        public static string BranchRepeaterWithoutFalseReportResult {
            get {
                return Raw.BranchRepeaterWithoutFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client IP Address.
        /// </summary>
        public static string ClientIPFilterName {
            get {
                return Raw.ClientIPFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on the IPv4 or IPv6 address of the user device used to connect to the session..
        /// </summary>
        public static string ClientIPFilterExplanation {
            get {
                return Raw.ClientIPFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string ClientIPSynopsis(string mode, string value) {
            return Format(Raw.ClientIPSynopsis, mode, value);
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify an IP address, a range of addresses or a subnet..
        /// </summary>
        public static string ClientIPErrorEmptyString {
            get {
                return Raw.ClientIPErrorEmptyString;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The IP address, range or subnet is not valid..
        /// </summary>
        public static string ClientIPErrorInvalid {
            get {
                return Raw.ClientIPErrorInvalid;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} client IP address {1}.
        /// </summary>
        public static string ClientIPDescription {
            get {
                return Raw.ClientIPDescription;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client IP address in {0}.
        /// </summary>
        public static string ClientIPReportingAllow {
            get {
                return Raw.ClientIPReportingAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client IP address not in {0}.
        /// </summary>
        public static string ClientIPReportingDeny {
            get {
                return Raw.ClientIPReportingDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The client IP address matched {0}..
        /// </summary>
        public static string ClientIPTrueReportResult {
            get {
                return Raw.ClientIPTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The client IP address did not match {0}..
        /// </summary>
        public static string ClientIPFalseReportResult {
            get {
                return Raw.ClientIPFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client Name.
        /// </summary>
        public static string ClientNameFilterName {
            get {
                return Raw.ClientNameFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on the name of the user device from which the session is connected..
        /// </summary>
        public static string ClientNameFilterExplanation {
            get {
                return Raw.ClientNameFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string ClientNameSynopsis(string mode, string value) {
            return Format(Raw.ClientNameSynopsis, mode, value);
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify a client name..
        /// </summary>
        public static string ClientNameErrorEmptyName {
            get {
                return Raw.ClientNameErrorEmptyName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The client name contains characters that are not valid..
        /// </summary>
        public static string ClientNameErrorInvalidName {
            get {
                return Raw.ClientNameErrorInvalidName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string ClientNameValidCharacters {
            get {
                return Raw.ClientNameValidCharacters;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} client name {1}.
        /// </summary>
        public static string ClientNameDescription {
            get {
                return Raw.ClientNameDescription;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client name matches {0}.
        /// </summary>
        public static string ClientNameReportingAllow {
            get {
                return Raw.ClientNameReportingAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client name does not match {0}.
        /// </summary>
        public static string ClientNameReportingDeny {
            get {
                return Raw.ClientNameReportingDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The client name matched {0}..
        /// </summary>
        public static string ClientNameTrueReportResult {
            get {
                return Raw.ClientNameTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The client name did not match {0}..
        /// </summary>
        public static string ClientNameFalseReportResult {
            get {
                return Raw.ClientNameFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desktop Group.
        /// </summary>
        public static string DesktopGroupFilterName {
            get {
                return Raw.DesktopGroupFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on the desktop group membership of the desktop running the session..
        /// </summary>
        public static string DesktopGroupFilterExplanation {
            get {
                return Raw.DesktopGroupFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string DesktopGroupSynopsis(string mode, string value) {
            return Format(Raw.DesktopGroupSynopsis, mode, value);
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown desktop group ({0}).
        /// </summary>
        public static string DesktopGroupUnknown(string uuid) {
            return Format(Raw.DesktopGroupUnknown, uuid);
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify a desktop group..
        /// </summary>
        public static string DesktopGroupErrorGroupEmpty {
            get {
                return Raw.DesktopGroupErrorGroupEmpty;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} desktop group {1}.
        /// </summary>
        public static string DesktopGroupDescription {
            get {
                return Raw.DesktopGroupDescription;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desktop group is {0}.
        /// </summary>
        public static string DesktopGroupReportingAllow {
            get {
                return Raw.DesktopGroupReportingAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desktop group is not {0}.
        /// </summary>
        public static string DesktopGroupReportingDeny {
            get {
                return Raw.DesktopGroupReportingDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The desktop group matched {0}..
        /// </summary>
        public static string DesktopGroupTrueReportResult {
            get {
                return Raw.DesktopGroupTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The desktop group did not match {0}..
        /// </summary>
        public static string DesktopGroupFalseReportResult {
            get {
                return Raw.DesktopGroupFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Organizational Unit.
        /// </summary>
        public static string OUFilterName {
            get {
                return Raw.OUFilterName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies a policy based on the organizational unit (OU) of the desktop running the session..
        /// </summary>
        public static string OUFilterExplanation {
            get {
                return Raw.OUFilterExplanation;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string OUSynopsis(string mode, string value) {
            return Format(Raw.OUSynopsis, mode, value);
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify either an organizational unit name or a distinguished name, not both..
        /// </summary>
        public static string OUErrorInvalidParameters {
            get {
                return Raw.OUErrorInvalidParameters;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The organizational unit was not found..
        /// </summary>
        public static string OUErrorNotFound {
            get {
                return Raw.OUErrorNotFound;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More than one organizational unit matches {0}..
        /// </summary>
        public static string OUErrorAmbiguous(string name) {
            return Format(Raw.OUErrorAmbiguous, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify the distinguished name of the organizational unit..
        /// </summary>
        public static string OUErrorDNEmpty {
            get {
                return Raw.OUErrorDNEmpty;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify an organizational unit..
        /// </summary>
        public static string OUErrorOUEmpty {
            get {
                return Raw.OUErrorOUEmpty;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} organizational unit {1}.
        /// </summary>
        public static string OUDescription {
            get {
                return Raw.OUDescription;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Organizational unit is {0}.
        /// </summary>
        public static string OUReportingAllow {
            get {
                return Raw.OUReportingAllow;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Organizational unit is not {0}.
        /// </summary>
        public static string OUReportingDeny {
            get {
                return Raw.OUReportingDeny;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The organizational unit matched {0}..
        /// </summary>
        public static string OUTrueReportResult {
            get {
                return Raw.OUTrueReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The organizational unit did not match {0}..
        /// </summary>
        public static string OUFalseReportResult {
            get {
                return Raw.OUFalseReportResult;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The identifier is not a valid UUID..
        /// </summary>
        public static string InvalidUuid {
            get {
                return Raw.InvalidUuid;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No item named {0} was found..
        /// </summary>
        public static string NoItemFound(string name) {
            return Format(Raw.NoItemFound, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to More than one item is named {0}..
        /// </summary>
        public static string AmbiguousMatch(string name) {
            return Format(Raw.AmbiguousMatch, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to The desktop delivery snap-in is not installed..
        /// </summary>
        public static string NoRalveVanSnapin {
            get {
                return Raw.NoRalveVanSnapin;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A newer version of the desktop delivery snap-in is needed..
        /// </summary>
        public static string NeedRalveVanSnapin {
            get {
                return Raw.NeedRalveVanSnapin;
            }
        }

        /// <summary>
        ///   The resource strings as they are stored, without formatting.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3463.22465")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw {

            private Raw() {
            }

            public static string Allow {
                get {
                    return ResourceManager.GetString("Allow", _culture);
                }
            }

            public static string Deny {
                get {
                    return ResourceManager.GetString("Deny", _culture);
                }
            }

            public static string ErrorNoName {
                get {
                    return ResourceManager.GetString("ErrorNoName", _culture);
                }
            }

            public static string ErrorInvalidName {
                get {
                    return ResourceManager.GetString("ErrorInvalidName", _culture);
                }
            }

            public static string AccessControlFilterName {
                get {
                    return ResourceManager.GetString("AccessControlFilterName", _culture);
                }
            }

            public static string AccessControlFilterExplanation {
                get {
                    return ResourceManager.GetString("AccessControlFilterExplanation", _culture);
                }
            }

            public static string AccessControlErrorNoAG {
                get {
                    return ResourceManager.GetString("AccessControlErrorNoAG", _culture);
                }
            }

            public static string AccessControlErrorFarmNameInvalid {
                get {
                    return ResourceManager.GetString("AccessControlErrorFarmNameInvalid", _culture);
                }
            }

            public static string AccessControlErrorConditionInvalid {
                get {
                    return ResourceManager.GetString("AccessControlErrorConditionInvalid", _culture);
                }
            }

            public static string AccessControlWithoutAG {
                get {
                    return ResourceManager.GetString("AccessControlWithoutAG", _culture);
                }
            }

            public static string AccessControlSummary {
                get {
                    return ResourceManager.GetString("AccessControlSummary", _culture);
                }
            }

            public static string AccessControlSynopsis {
                get {
                    return ResourceManager.GetString("AccessControlSynopsis", _culture);
                }
            }

            public static string AccessControlDescription {
                get {
                    return ResourceManager.GetString("AccessControlDescription", _culture);
                }
            }

            public static string AccessControlReportingWithAllow {
                get {
                    return ResourceManager.GetString("AccessControlReportingWithAllow", _culture);
                }
            }

            public static string AccessControlReportingWithDeny {
                get {
                    return ResourceManager.GetString("AccessControlReportingWithDeny", _culture);
                }
            }

            public static string AccessControlReportingWithoutAllow {
                get {
                    return ResourceManager.GetString("AccessControlReportingWithoutAllow", _culture);
                }
            }

            public static string AccessControlReportingWithoutDeny {
                get {
                    return ResourceManager.GetString("AccessControlReportingWithoutDeny", _culture);
                }
            }

            public static string AccessControlWithTrueReportResult {
                get {
                    return ResourceManager.GetString("AccessControlWithTrueReportResult", _culture);
                }
            }

            public static string AccessControlWithFalseReportResult {
                get {
                    return ResourceManager.GetString("AccessControlWithFalseReportResult", _culture);
                }
            }

            public static string AccessControlWithoutTrueReportResult {
                get {
                    return ResourceManager.GetString("AccessControlWithoutTrueReportResult", _culture);
                }
            }

            public static string AccessControlWithoutFalseReportResult {
                get {
                    return ResourceManager.GetString("AccessControlWithoutFalseReportResult", _culture);
                }
            }

            public static string BranchRepeaterFilterName {
                get {
                    return ResourceManager.GetString("BranchRepeaterFilterName", _culture);
                }
            }

            public static string BranchRepeaterFilterExplanation {
                get {
                    return ResourceManager.GetString("BranchRepeaterFilterExplanation", _culture);
                }
            }

            public static string BranchRepeaterWithBR {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithBR", _culture);
                }
            }

            public static string BranchRepeaterWithoutBR {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithoutBR", _culture);
                }
            }

            public static string BranchRepeaterReportingWith {
                get {
                    return ResourceManager.GetString("BranchRepeaterReportingWith", _culture);
                }
            }

            public static string BranchRepeaterReportingWithout {
                get {
                    return ResourceManager.GetString("BranchRepeaterReportingWithout", _culture);
                }
            }

            public static string BranchRepeaterWithTrueReportResult {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithTrueReportResult", _culture);
                }
            }

            public static string BranchRepeaterWithFalseReportResult {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithFalseReportResult", _culture);
                }
            }

            public static string BranchRepeaterWithoutTrueReportResult {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithoutTrueReportResult", _culture);
                }
            }

            public static string BranchRepeaterWithoutFalseReportResult {
                get {
                    return ResourceManager.GetString("BranchRepeaterWithoutFalseReportResult", _culture);
                }
            }

            public static string ClientIPFilterName {
                get {
                    return ResourceManager.GetString("ClientIPFilterName", _culture);
                }
            }

            public static string ClientIPFilterExplanation {
                get {
                    return ResourceManager.GetString("ClientIPFilterExplanation", _culture);
                }
            }

            public static string ClientIPSynopsis {
                get {
                    return ResourceManager.GetString("ClientIPSynopsis", _culture);
                }
            }

            public static string ClientIPErrorEmptyString {
                get {
                    return ResourceManager.GetString("ClientIPErrorEmptyString", _culture);
                }
            }

            public static string ClientIPErrorInvalid {
                get {
                    return ResourceManager.GetString("ClientIPErrorInvalid", _culture);
                }
            }

            public static string ClientIPDescription {
                get {
                    return ResourceManager.GetString("ClientIPDescription", _culture);
                }
            }

            public static string ClientIPReportingAllow {
                get {
                    return ResourceManager.GetString("ClientIPReportingAllow", _culture);
                }
            }

            public static string ClientIPReportingDeny {
                get {
                    return ResourceManager.GetString("ClientIPReportingDeny", _culture);
                }
            }

            public static string ClientIPTrueReportResult {
                get {
                    return ResourceManager.GetString("ClientIPTrueReportResult", _culture);
                }
            }

            public static string ClientIPFalseReportResult {
                get {
                    return ResourceManager.GetString("ClientIPFalseReportResult", _culture);
                }
            }

            public static string ClientNameFilterName {
                get {
                    return ResourceManager.GetString("ClientNameFilterName", _culture);
                }
            }

            public static string ClientNameFilterExplanation {
                get {
                    return ResourceManager.GetString("ClientNameFilterExplanation", _culture);
                }
            }

            public static string ClientNameSynopsis {
                get {
                    return ResourceManager.GetString("ClientNameSynopsis", _culture);
                }
            }

            public static string ClientNameErrorEmptyName {
                get {
                    return ResourceManager.GetString("ClientNameErrorEmptyName", _culture);
                }
            }

            public static string ClientNameErrorInvalidName {
                get {
                    return ResourceManager.GetString("ClientNameErrorInvalidName", _culture);
                }
            }

            public static string ClientNameValidCharacters {
                get {
                    return ResourceManager.GetString("ClientNameValidCharacters", _culture);
                }
            }

            public static string ClientNameDescription {
                get {
                    return ResourceManager.GetString("ClientNameDescription", _culture);
                }
            }

            public static string ClientNameReportingAllow {
                get {
                    return ResourceManager.GetString("ClientNameReportingAllow", _culture);
                }
            }

            public static string ClientNameReportingDeny {
                get {
                    return ResourceManager.GetString("ClientNameReportingDeny", _culture);
                }
            }

            public static string ClientNameTrueReportResult {
                get {
                    return ResourceManager.GetString("ClientNameTrueReportResult", _culture);
                }
            }

            public static string ClientNameFalseReportResult {
                get {
                    return ResourceManager.GetString("ClientNameFalseReportResult", _culture);
                }
            }

            public static string DesktopGroupFilterName {
                get {
                    return ResourceManager.GetString("DesktopGroupFilterName", _culture);
                }
            }

            public static string DesktopGroupFilterExplanation {
                get {
                    return ResourceManager.GetString("DesktopGroupFilterExplanation", _culture);
                }
            }

            public static string DesktopGroupSynopsis {
                get {
                    return ResourceManager.GetString("DesktopGroupSynopsis", _culture);
                }
            }

            public static string DesktopGroupUnknown {
                get {
                    return ResourceManager.GetString("DesktopGroupUnknown", _culture);
                }
            }

            public static string DesktopGroupErrorGroupEmpty {
                get {
                    return ResourceManager.GetString("DesktopGroupErrorGroupEmpty", _culture);
                }
            }

            public static string DesktopGroupDescription {
                get {
                    return ResourceManager.GetString("DesktopGroupDescription", _culture);
                }
            }

            public static string DesktopGroupReportingAllow {
                get {
                    return ResourceManager.GetString("DesktopGroupReportingAllow", _culture);
                }
            }

            public static string DesktopGroupReportingDeny {
                get {
                    return ResourceManager.GetString("DesktopGroupReportingDeny", _culture);
                }
            }

            public static string DesktopGroupTrueReportResult {
                get {
                    return ResourceManager.GetString("DesktopGroupTrueReportResult", _culture);
                }
            }

            public static string DesktopGroupFalseReportResult {
                get {
                    return ResourceManager.GetString("DesktopGroupFalseReportResult", _culture);
                }
            }

            public static string OUFilterName {
                get {
                    return ResourceManager.GetString("OUFilterName", _culture);
                }
            }

            public static string OUFilterExplanation {
                get {
                    return ResourceManager.GetString("OUFilterExplanation", _culture);
                }
            }

            public static string OUSynopsis {
                get {
                    return ResourceManager.GetString("OUSynopsis", _culture);
                }
            }

            public static string OUErrorInvalidParameters {
                get {
                    return ResourceManager.GetString("OUErrorInvalidParameters", _culture);
                }
            }

            public static string OUErrorNotFound {
                get {
                    return ResourceManager.GetString("OUErrorNotFound", _culture);
                }
            }

            public static string OUErrorAmbiguous {
                get {
                    return ResourceManager.GetString("OUErrorAmbiguous", _culture);
                }
            }

            public static string OUErrorDNEmpty {
                get {
                    return ResourceManager.GetString("OUErrorDNEmpty", _culture);
                }
            }

            public static string OUErrorOUEmpty {
                get {
                    return ResourceManager.GetString("OUErrorOUEmpty", _culture);
                }
            }

            public static string OUDescription {
                get {
                    return ResourceManager.GetString("OUDescription", _culture);
                }
            }

            public static string OUReportingAllow {
                get {
                    return ResourceManager.GetString("OUReportingAllow", _culture);
                }
            }

            public static string OUReportingDeny {
                get {
                    return ResourceManager.GetString("OUReportingDeny", _culture);
                }
            }

            public static string OUTrueReportResult {
                get {
                    return ResourceManager.GetString("OUTrueReportResult", _culture);
                }
            }

            public static string OUFalseReportResult {
                get {
                    return ResourceManager.GetString("OUFalseReportResult", _culture);
                }
            }

            public static string InvalidUuid {
                get {
                    return ResourceManager.GetString("InvalidUuid", _culture);
                }
            }

            public static string NoItemFound {
                get {
                    return ResourceManager.GetString("NoItemFound", _culture);
                }
            }

            public static string AmbiguousMatch {
                get {
                    return ResourceManager.GetString("AmbiguousMatch", _culture);
                }
            }

            public static string NoRalveVanSnapin {
                get {
                    return ResourceManager.GetString("NoRalveVanSnapin", _culture);
                }
            }

            public static string NeedRalveVanSnapin {
                get {
                    return ResourceManager.GetString("NeedRalveVanSnapin", _culture);
                }
            }
        }
    }
}
