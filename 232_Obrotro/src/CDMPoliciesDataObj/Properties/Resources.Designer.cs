namespace CDMPoliciesDataObj.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CDMPoliciesDataObj.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AllowCdromDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowCdromDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AllowCdromDrives_Explanation {
            get {
                return ResourceManager.GetString("AllowCdromDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AllowCdromDrives_Name {
            get {
                return ResourceManager.GetString("AllowCdromDrives_Name", resourceCulture);
            }
        }
        
        internal static string AllowCdromDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowCdromDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string AllowFixedDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowFixedDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AllowFixedDrives_Explanation {
            get {
                return ResourceManager.GetString("AllowFixedDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AllowFixedDrives_Name {
            get {
                return ResourceManager.GetString("AllowFixedDrives_Name", resourceCulture);
            }
        }
        
        internal static string AllowFixedDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowFixedDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string AllowFloppyDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowFloppyDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AllowFloppyDrives_Explanation {
            get {
                return ResourceManager.GetString("AllowFloppyDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AllowFloppyDrives_Name {
            get {
                return ResourceManager.GetString("AllowFloppyDrives_Name", resourceCulture);
            }
        }
        
        internal static string AllowFloppyDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowFloppyDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string AllowNetworkDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowNetworkDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AllowNetworkDrives_Explanation {
            get {
                return ResourceManager.GetString("AllowNetworkDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AllowNetworkDrives_Name {
            get {
                return ResourceManager.GetString("AllowNetworkDrives_Name", resourceCulture);
            }
        }
        
        internal static string AllowNetworkDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowNetworkDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string AllowRemoveableDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowRemoveableDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AllowRemoveableDrives_Explanation {
            get {
                return ResourceManager.GetString("AllowRemoveableDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AllowRemoveableDrives_Name {
            get {
                return ResourceManager.GetString("AllowRemoveableDrives_Name", resourceCulture);
            }
        }
        
        internal static string AllowRemoveableDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowRemoveableDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string AutoConnectDrives_AllowedDescription {
            get {
                return ResourceManager.GetString("AutoConnectDrives_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string AutoConnectDrives_Explanation {
            get {
                return ResourceManager.GetString("AutoConnectDrives_Explanation", resourceCulture);
            }
        }
        
        internal static string AutoConnectDrives_Name {
            get {
                return ResourceManager.GetString("AutoConnectDrives_Name", resourceCulture);
            }
        }
        
        internal static string AutoConnectDrives_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AutoConnectDrives_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string Category_ClientDriveMapping {
            get {
                return ResourceManager.GetString("Category_ClientDriveMapping", resourceCulture);
            }
        }
        
        internal static string Category_FileRedirection {
            get {
                return ResourceManager.GetString("Category_FileRedirection", resourceCulture);
            }
        }
        
        internal static string Category_ICA {
            get {
                return ResourceManager.GetString("Category_ICA", resourceCulture);
            }
        }
        
        internal static string ReadOnlyMappedDrive_AllowedDescription {
            get {
                return ResourceManager.GetString("ReadOnlyMappedDrive_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string ReadOnlyMappedDrive_Explanation {
            get {
                return ResourceManager.GetString("ReadOnlyMappedDrive_Explanation", resourceCulture);
            }
        }
        
        internal static string ReadOnlyMappedDrive_Name {
            get {
                return ResourceManager.GetString("ReadOnlyMappedDrive_Name", resourceCulture);
            }
        }
        
        internal static string ReadOnlyMappedDrive_ProhibitedDescription {
            get {
                return ResourceManager.GetString("ReadOnlyMappedDrive_ProhibitedDescription", resourceCulture);
            }
        }
        
        internal static string UseAsyncWrites_AllowedDescription {
            get {
                return ResourceManager.GetString("UseAsyncWrites_AllowedDescription", resourceCulture);
            }
        }
        
        internal static string UseAsyncWrites_Explanation {
            get {
                return ResourceManager.GetString("UseAsyncWrites_Explanation", resourceCulture);
            }
        }
        
        internal static string UseAsyncWrites_Name {
            get {
                return ResourceManager.GetString("UseAsyncWrites_Name", resourceCulture);
            }
        }
        
        internal static string UseAsyncWrites_ProhibitedDescription {
            get {
                return ResourceManager.GetString("UseAsyncWrites_ProhibitedDescription", resourceCulture);
            }
        }
    }
}
