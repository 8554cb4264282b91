namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Explicit.Delegated.Server.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string AuthenticationAttemptExpiryInfoFormat
        {
            get
            {
                return ResourceManager.GetString("AuthenticationAttemptExpiryInfoFormat", resourceCulture);
            }
        }

        internal static string AuthenticationAttemptNoExpiryInfoFormat
        {
            get
            {
                return ResourceManager.GetString("AuthenticationAttemptNoExpiryInfoFormat", resourceCulture);
            }
        }

        internal static string AuthenticationAttemptNoExpiryInfoWhenExpectedFormat
        {
            get
            {
                return ResourceManager.GetString("AuthenticationAttemptNoExpiryInfoWhenExpectedFormat", resourceCulture);
            }
        }

        internal static string AuthenticationThrewExceptionFormat
        {
            get
            {
                return ResourceManager.GetString("AuthenticationThrewExceptionFormat", resourceCulture);
            }
        }

        internal static string ChangePasswordAttemptFormat
        {
            get
            {
                return ResourceManager.GetString("ChangePasswordAttemptFormat", resourceCulture);
            }
        }

        internal static string ChangePasswordThrewExceptionFormat
        {
            get
            {
                return ResourceManager.GetString("ChangePasswordThrewExceptionFormat", resourceCulture);
            }
        }

        internal static string Unknown
        {
            get
            {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        internal static string WindowsErrorCodeFormat
        {
            get
            {
                return ResourceManager.GetString("WindowsErrorCodeFormat", resourceCulture);
            }
        }
    }
}
