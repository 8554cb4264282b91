namespace Obrotro.ICA.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.ICA.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Category_EndUserMonitoring {
            get {
                return ResourceManager.GetString("Category_EndUserMonitoring", resourceCulture);
            }
        }
        
        public static string Category_ICA {
            get {
                return ResourceManager.GetString("Category_ICA", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckEnabled_AllowedDescription {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckEnabled_AllowedDescription", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckEnabled_Explanation {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckEnabled_Explanation", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckEnabled_Name {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckEnabled_Name", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckEnabled_ProhibitedDescription {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckEnabled_ProhibitedDescription", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckPeriod_Explanation {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckPeriod_Explanation", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckPeriod_Name {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckPeriod_Name", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckPeriod_Units {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckPeriod_Units", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckPeriod_ValidationMessage {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckPeriod_ValidationMessage", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckWhenIdle_AllowedDescription {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckWhenIdle_AllowedDescription", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckWhenIdle_Explanation {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckWhenIdle_Explanation", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckWhenIdle_Name {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckWhenIdle_Name", resourceCulture);
            }
        }
        
        public static string IcaRoundTripCheckWhenIdle_ProhibitedDescription {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckWhenIdle_ProhibitedDescription", resourceCulture);
            }
        }
    }
}
