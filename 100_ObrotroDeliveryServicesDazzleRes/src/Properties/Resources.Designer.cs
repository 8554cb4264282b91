namespace Obrotro.DeliveryServices.DazzleResources.Installer.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.DazzleResources.Installer.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string CWReadGroupDescription {
            get {
                return ResourceManager.GetString("CWReadGroupDescription", resourceCulture);
            }
        }

        internal static string DatabaseNameAlreadyExists {
            get {
                return ResourceManager.GetString("DatabaseNameAlreadyExists", resourceCulture);
            }
        }

        internal static string DescriptionResource {
            get {
                return ResourceManager.GetString("DescriptionResource", resourceCulture);
            }
        }

        internal static string FailedToCloseConnections {
            get {
                return ResourceManager.GetString("FailedToCloseConnections", resourceCulture);
            }
        }

        internal static string FailedToConnectToDatabase {
            get {
                return ResourceManager.GetString("FailedToConnectToDatabase", resourceCulture);
            }
        }

        internal static string InvalidFilePathParameter {
            get {
                return ResourceManager.GetString("InvalidFilePathParameter", resourceCulture);
            }
        }

        internal static string NoSuitableDatabaseInstalled {
            get {
                return ResourceManager.GetString("NoSuitableDatabaseInstalled", resourceCulture);
            }
        }

        internal static string NoUnusedDatabaseNameFound {
            get {
                return ResourceManager.GetString("NoUnusedDatabaseNameFound", resourceCulture);
            }
        }
    }
}
