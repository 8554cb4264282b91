namespace Obrotro.GroupPolicy.DataModel.Resources {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.DataModel.Resources.Strings", typeof(Strings).Assembly);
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
        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }


        public static string DuplicateName(string name) {
            return Format(Raw.DuplicateName, name);
        }
        
        public static string ErrorFilterGroupNameEmpty {
            get {
                return Raw.ErrorFilterGroupNameEmpty;
            }
        }
        
        public static string ErrorFilterGroupNamePathChars(string invalidChars) {
            return Format(Raw.ErrorFilterGroupNamePathChars, invalidChars);
        }
        
        public static string ErrorRenameUnfiltered {
            get {
                return Raw.ErrorRenameUnfiltered;
            }
        }
        
        public static string ErrorDeleteUnfiltered {
            get {
                return Raw.ErrorDeleteUnfiltered;
            }
        }
        
        public static string FilterGroupDisabledDescription {
            get {
                return Raw.FilterGroupDisabledDescription;
            }
        }
        
        public static string FilterGroupDisabledReportingDescription {
            get {
                return Raw.FilterGroupDisabledReportingDescription;
            }
        }
        
        public static string FilterGroupDisabledTrue {
            get {
                return Raw.FilterGroupDisabledTrue;
            }
        }
        
        public static string FilterGroupDisabledFalse {
            get {
                return Raw.FilterGroupDisabledFalse;
            }
        }
        
        public static string ErrorCantTranslate(string value, string typeName) {
            return Format(Raw.ErrorCantTranslate, value, typeName);
        }
        
        public static string ErrorModifyingUninstalledSetting {
            get {
                return Raw.ErrorModifyingUninstalledSetting;
            }
        }
        
        public static string UnknownSettingExplanation {
            get {
                return Raw.UnknownSettingExplanation;
            }
        }
        
        public static string AllowPrefix {
            get {
                return Raw.AllowPrefix;
            }
        }
        
        public static string DenyPrefix {
            get {
                return Raw.DenyPrefix;
            }
        }
        
        public static string Allow {
            get {
                return Raw.Allow;
            }
        }
        
        public static string Deny {
            get {
                return Raw.Deny;
            }
        }
        
        public static string ReportHeader {
            get {
                return Raw.ReportHeader;
            }
        }
        
        public static string ErrorInvalidPhase {
            get {
                return Raw.ErrorInvalidPhase;
            }
        }
        
        public static string DeleteReadOnlyTemplate(string templateName) {
            return Format(Raw.DeleteReadOnlyTemplate, templateName);
        }
        
        public static string ModifyReadOnlyTemplate(string templateName) {
            return Format(Raw.ModifyReadOnlyTemplate, templateName);
        }
        
        public static string ErrorInvalidImportFile {
            get {
                return Raw.ErrorInvalidImportFile;
            }
        }
        
        public static string ErrorPolicyChanged {
            get {
                return Raw.ErrorPolicyChanged;
            }
        }
        
        public static string ErrorMultipleSingletonFilters(string attributeName) {
            return Format(Raw.ErrorMultipleSingletonFilters, attributeName);
        }
        
        public static string FilterResultPolicyApplied(string name) {
            return Format(Raw.FilterResultPolicyApplied, name);
        }
        
        public static string FilterResultPolicyNotApplied(string name) {
            return Format(Raw.FilterResultPolicyNotApplied, name);
        }
        
        public static string FilterResultDeniedMatched {
            get {
                return Raw.FilterResultDeniedMatched;
            }
        }
        
        public static string FilterResultDeniedNotMatched {
            get {
                return Raw.FilterResultDeniedNotMatched;
            }
        }
        
        public static string FilterResultAllowedMatchedPolicyApplied {
            get {
                return Raw.FilterResultAllowedMatchedPolicyApplied;
            }
        }
        
        public static string FilterResultAppliedAllowedNotMatched {
            get {
                return Raw.FilterResultAppliedAllowedNotMatched;
            }
        }
        
        public static string FilterResultNotAppliedAllowedNotMatchedPolicyDenied {
            get {
                return Raw.FilterResultNotAppliedAllowedNotMatchedPolicyDenied;
            }
        }
        
        public static string FilterResultNotAppliedAllowedMatchedPolicyDenied {
            get {
                return Raw.FilterResultNotAppliedAllowedMatchedPolicyDenied;
            }
        }
        
        public static string PoliciesAppliedTitle {
            get {
                return Raw.PoliciesAppliedTitle;
            }
        }
        
        public static string PoliciesnotAppliedTitle {
            get {
                return Raw.PoliciesnotAppliedTitle;
            }
        }
        
        public static string XenAppFarmGpo {
            get {
                return Raw.XenAppFarmGpo;
            }
        }

        /// <summary>
        /// This class holds the raw strings from resources without using the
        /// string.Format method. Calling those methods is considered a security risk
        /// because an attacker can use a bogus format string to cause an arbitrary
        /// code exception. A second problem is that the string.Format method uses
        /// the current culture rather than the culture specified by Culture.
        /// In cases where the string containts no formatting constructs, the methods below
        /// return those strings and they don't pass through string.Format at all.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3463.22465")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw {
            
            private Raw() {
            }
            
            public static string DuplicateName {
                get {
                    return Strings.ResourceManager.GetString("DuplicateName", Strings.Culture);
                }
            }
            
            public static string ErrorFilterGroupNameEmpty {
                get {
                    return Strings.ResourceManager.GetString("ErrorFilterGroupNameEmpty", Strings.Culture);
                }
            }
            
            public static string ErrorFilterGroupNamePathChars {
                get {
                    return Strings.ResourceManager.GetString("ErrorFilterGroupNamePathChars", Strings.Culture);
                }
            }
            
            public static string ErrorRenameUnfiltered {
                get {
                    return Strings.ResourceManager.GetString("ErrorRenameUnfiltered", Strings.Culture);
                }
            }
            
            public static string ErrorDeleteUnfiltered {
                get {
                    return Strings.ResourceManager.GetString("ErrorDeleteUnfiltered", Strings.Culture);
                }
            }
            
            public static string FilterGroupDisabledDescription {
                get {
                    return Strings.ResourceManager.GetString("FilterGroupDisabledDescription", Strings.Culture);
                }
            }
            
            public static string FilterGroupDisabledReportingDescription {
                get {
                    return Strings.ResourceManager.GetString("FilterGroupDisabledReportingDescription", Strings.Culture);
                }
            }
            
            public static string FilterGroupDisabledTrue {
                get {
                    return Strings.ResourceManager.GetString("FilterGroupDisabledTrue", Strings.Culture);
                }
            }
            
            public static string FilterGroupDisabledFalse {
                get {
                    return Strings.ResourceManager.GetString("FilterGroupDisabledFalse", Strings.Culture);
                }
            }
            
            public static string ErrorCantTranslate {
                get {
                    return Strings.ResourceManager.GetString("ErrorCantTranslate", Strings.Culture);
                }
            }
            
            public static string ErrorModifyingUninstalledSetting {
                get {
                    return Strings.ResourceManager.GetString("ErrorModifyingUninstalledSetting", Strings.Culture);
                }
            }
            
            public static string UnknownSettingExplanation {
                get {
                    return Strings.ResourceManager.GetString("UnknownSettingExplanation", Strings.Culture);
                }
            }
            
            public static string AllowPrefix {
                get {
                    return Strings.ResourceManager.GetString("AllowPrefix", Strings.Culture);
                }
            }
            
            public static string DenyPrefix {
                get {
                    return Strings.ResourceManager.GetString("DenyPrefix", Strings.Culture);
                }
            }
            
            public static string Allow {
                get {
                    return Strings.ResourceManager.GetString("Allow", Strings.Culture);
                }
            }
            
            public static string Deny {
                get {
                    return Strings.ResourceManager.GetString("Deny", Strings.Culture);
                }
            }
            
            public static string ReportHeader {
                get {
                    return Strings.ResourceManager.GetString("ReportHeader", Strings.Culture);
                }
            }
            
            public static string ErrorInvalidPhase {
                get {
                    return Strings.ResourceManager.GetString("ErrorInvalidPhase", Strings.Culture);
                }
            }
            
            public static string DeleteReadOnlyTemplate {
                get {
                    return Strings.ResourceManager.GetString("DeleteReadOnlyTemplate", Strings.Culture);
                }
            }
            
            public static string ModifyReadOnlyTemplate {
                get {
                    return Strings.ResourceManager.GetString("ModifyReadOnlyTemplate", Strings.Culture);
                }
            }
            
            public static string ErrorInvalidImportFile {
                get {
                    return Strings.ResourceManager.GetString("ErrorInvalidImportFile", Strings.Culture);
                }
            }
            
            public static string ErrorPolicyChanged {
                get {
                    return Strings.ResourceManager.GetString("ErrorPolicyChanged", Strings.Culture);
                }
            }
            
            public static string ErrorMultipleSingletonFilters {
                get {
                    return Strings.ResourceManager.GetString("ErrorMultipleSingletonFilters", Strings.Culture);
                }
            }
            
            public static string FilterResultPolicyApplied {
                get {
                    return Strings.ResourceManager.GetString("FilterResultPolicyApplied", Strings.Culture);
                }
            }
            
            public static string FilterResultPolicyNotApplied {
                get {
                    return Strings.ResourceManager.GetString("FilterResultPolicyNotApplied", Strings.Culture);
                }
            }
            
            public static string FilterResultDeniedMatched {
                get {
                    return Strings.ResourceManager.GetString("FilterResultDeniedMatched", Strings.Culture);
                }
            }
            
            public static string FilterResultDeniedNotMatched {
                get {
                    return Strings.ResourceManager.GetString("FilterResultDeniedNotMatched", Strings.Culture);
                }
            }
            
            public static string FilterResultAllowedMatchedPolicyApplied {
                get {
                    return Strings.ResourceManager.GetString("FilterResultAllowedMatchedPolicyApplied", Strings.Culture);
                }
            }
            
            public static string FilterResultAppliedAllowedNotMatched {
                get {
                    return Strings.ResourceManager.GetString("FilterResultAppliedAllowedNotMatched", Strings.Culture);
                }
            }
            
            public static string FilterResultNotAppliedAllowedNotMatchedPolicyDenied {
                get {
                    return Strings.ResourceManager.GetString("FilterResultNotAppliedAllowedNotMatchedPolicyDenied", Strings.Culture);
                }
            }
            
            public static string FilterResultNotAppliedAllowedMatchedPolicyDenied {
                get {
                    return Strings.ResourceManager.GetString("FilterResultNotAppliedAllowedMatchedPolicyDenied", Strings.Culture);
                }
            }
            
            public static string PoliciesAppliedTitle {
                get {
                    return Strings.ResourceManager.GetString("PoliciesAppliedTitle", Strings.Culture);
                }
            }
            
            public static string PoliciesnotAppliedTitle {
                get {
                    return Strings.ResourceManager.GetString("PoliciesnotAppliedTitle", Strings.Culture);
                }
            }
            
            public static string XenAppFarmGpo {
                get {
                    return Strings.ResourceManager.GetString("XenAppFarmGpo", Strings.Culture);
                }
            }
        }
    }
}
