namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.SubscriptionsSynchroniser.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string LocalDataSourceError
        {
            get
            {
                return ResourceManager.GetString("LocalDataSourceError", resourceCulture);
            }
        }

        internal static string NoReplicationAuthorizer
        {
            get
            {
                return ResourceManager.GetString("NoReplicationAuthorizer", resourceCulture);
            }
        }

        internal static string RemoteClusterUnavailable
        {
            get
            {
                return ResourceManager.GetString("RemoteClusterUnavailable", resourceCulture);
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

        internal static string SynchronisationComplete
        {
            get
            {
                return ResourceManager.GetString("SynchronisationComplete", resourceCulture);
            }
        }

        internal static string SynchronisationStarted
        {
            get
            {
                return ResourceManager.GetString("SynchronisationStarted", resourceCulture);
            }
        }
    }
}
