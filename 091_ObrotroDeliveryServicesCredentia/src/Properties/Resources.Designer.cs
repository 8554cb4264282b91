namespace Obrotro.DeliveryServices.CredentialWallet.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.CredentialWallet.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AddingNullObject
        {
            get
            {
                return ResourceManager.GetString("AddingNullObject", resourceCulture);
            }
        }

        internal static string DeleteError
        {
            get
            {
                return ResourceManager.GetString("DeleteError", resourceCulture);
            }
        }

        internal static string FailedToCreateReplicationChannel
        {
            get
            {
                return ResourceManager.GetString("FailedToCreateReplicationChannel", resourceCulture);
            }
        }

        internal static string FailedToOpenMesh
        {
            get
            {
                return ResourceManager.GetString("FailedToOpenMesh", resourceCulture);
            }
        }

        internal static string InvalidServiceUriFormat
        {
            get
            {
                return ResourceManager.GetString("InvalidServiceUriFormat", resourceCulture);
            }
        }

        internal static string NoReplicationAuthorizer
        {
            get
            {
                return ResourceManager.GetString("NoReplicationAuthorizer", resourceCulture);
            }
        }

        internal static string ReplicationFaulted
        {
            get
            {
                return ResourceManager.GetString("ReplicationFaulted", resourceCulture);
            }
        }

        internal static string ReplicationOffline
        {
            get
            {
                return ResourceManager.GetString("ReplicationOffline", resourceCulture);
            }
        }

        internal static string ReplicationOnline
        {
            get
            {
                return ResourceManager.GetString("ReplicationOnline", resourceCulture);
            }
        }

        internal static string ReplicationOpenedFormat
        {
            get
            {
                return ResourceManager.GetString("ReplicationOpenedFormat", resourceCulture);
            }
        }

        internal static string ReplicationSecurityDisabled
        {
            get
            {
                return ResourceManager.GetString("ReplicationSecurityDisabled", resourceCulture);
            }
        }

        internal static string RetrieveError
        {
            get
            {
                return ResourceManager.GetString("RetrieveError", resourceCulture);
            }
        }

        internal static string ServiceClosing
        {
            get
            {
                return ResourceManager.GetString("ServiceClosing", resourceCulture);
            }
        }

        internal static string ServiceFaulted
        {
            get
            {
                return ResourceManager.GetString("ServiceFaulted", resourceCulture);
            }
        }

        internal static string ServiceOpenedFormat
        {
            get
            {
                return ResourceManager.GetString("ServiceOpenedFormat", resourceCulture);
            }
        }

        internal static string StoreError
        {
            get
            {
                return ResourceManager.GetString("StoreError", resourceCulture);
            }
        }

        internal static string TerminateException
        {
            get
            {
                return ResourceManager.GetString("TerminateException", resourceCulture);
            }
        }

        internal static string TerminateTimeout
        {
            get
            {
                return ResourceManager.GetString("TerminateTimeout", resourceCulture);
            }
        }

        internal static string TerminatingService
        {
            get
            {
                return ResourceManager.GetString("TerminatingService", resourceCulture);
            }
        }

        internal static string TimeoutAquiringUpgradeableLockFormat
        {
            get
            {
                return ResourceManager.GetString("TimeoutAquiringUpgradeableLockFormat", resourceCulture);
            }
        }

        internal static string TimeoutAquiringWriteLockFormat
        {
            get
            {
                return ResourceManager.GetString("TimeoutAquiringWriteLockFormat", resourceCulture);
            }
        }
    }
}
