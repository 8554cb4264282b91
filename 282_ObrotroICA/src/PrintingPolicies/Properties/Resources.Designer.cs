namespace Obrotro.ICA.PrintingPolicies.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.ICA.PrintingPolicies.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string Category_ICA {
            get {
                return ResourceManager.GetString("Category_ICA", resourceCulture);
            }
        }
        
        public static string Category_Printing {
            get {
                return ResourceManager.GetString("Category_Printing", resourceCulture);
            }
        }
        
        public static string Category_UniversalPrintServer {
            get {
                return ResourceManager.GetString("Category_UniversalPrintServer", resourceCulture);
            }
        }
        
        public static string EnableUPSenum_UpsDisabled {
            get {
                return ResourceManager.GetString("EnableUPSenum_UpsDisabled", resourceCulture);
            }
        }
        
        public static string EnableUPSenum_UpsEnabledWithFallback {
            get {
                return ResourceManager.GetString("EnableUPSenum_UpsEnabledWithFallback", resourceCulture);
            }
        }
        
        public static string EnableUPSenum_UpsOnlyEnabled {
            get {
                return ResourceManager.GetString("EnableUPSenum_UpsOnlyEnabled", resourceCulture);
            }
        }
        
        public static string UpsCgpPort_Explanation {
            get {
                return ResourceManager.GetString("UpsCgpPort_Explanation", resourceCulture);
            }
        }
        
        public static string UpsCgpPort_Name {
            get {
                return ResourceManager.GetString("UpsCgpPort_Name", resourceCulture);
            }
        }
        
        public static string UpsEnable_Explanation {
            get {
                return ResourceManager.GetString("UpsEnable_Explanation", resourceCulture);
            }
        }
        
        public static string UpsEnable_Name {
            get {
                return ResourceManager.GetString("UpsEnable_Name", resourceCulture);
            }
        }
        
        public static string UpsHttpPort_Explanation {
            get {
                return ResourceManager.GetString("UpsHttpPort_Explanation", resourceCulture);
            }
        }
        
        public static string UpsHttpPort_Name {
            get {
                return ResourceManager.GetString("UpsHttpPort_Name", resourceCulture);
            }
        }
        
        public static string UpsInvalidBandwidth_ValidationMessage {
            get {
                return ResourceManager.GetString("UpsInvalidBandwidth_ValidationMessage", resourceCulture);
            }
        }
        
        public static string UpsInvalidPort_ValidationMessage {
            get {
                return ResourceManager.GetString("UpsInvalidPort_ValidationMessage", resourceCulture);
            }
        }
        
        public static string UpsPrintStreamInputBandwidthLimit_Explanation {
            get {
                return ResourceManager.GetString("UpsPrintStreamInputBandwidthLimit_Explanation", resourceCulture);
            }
        }
        
        public static string UpsPrintStreamInputBandwidthLimit_Name {
            get {
                return ResourceManager.GetString("UpsPrintStreamInputBandwidthLimit_Name", resourceCulture);
            }
        }
    }
}
