namespace Obrotro.BuiltInTemplates.XAXDTemplates.Resources
{
    /// <summary>
    /// Strongly-typed and parameterized string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.PublicResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings
    {
        private static global::System.Resources.ResourceManager _resourceManager;



        private static global::System.Globalization.CultureInfo _culture;


        private Strings()
        {
        }

        /// <summary>
        /// Gets the cached ResourceManager instance used by this class. 
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings", typeof(Strings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Overrides the CurrentCulture property for all string lookups in this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }

        /// <summary>
        /// Formats the specified resource as string.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(Strings.Culture, format, args);
        }


        public static string User_Prereq_String
        {
            get
            {
                return Strings.Raw.User_Prereq_String;
            }
        }

        public static string XenApp_HDX_Computer_High_Fidelity_User_Experience_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_High_Fidelity_User_Experience_Description;
            }
        }

        public static string XenApp_HDX_Computer_High_Fidelity_User_Experience_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_High_Fidelity_User_Experience_Name;
            }
        }

        public static string XenApp_HDX_Computer_High_Scalability_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_High_Scalability_Description;
            }
        }

        public static string XenApp_HDX_Computer_High_Scalability_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_High_Scalability_Name;
            }
        }

        public static string XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Description;
            }
        }

        public static string XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Name;
            }
        }

        public static string XenApp_HDX_User_High_Fidelity_User_Experience_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Fidelity_User_Experience_Description;
            }
        }

        public static string XenApp_HDX_User_High_Fidelity_User_Experience_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Fidelity_User_Experience_Name;
            }
        }

        public static string XenApp_HDX_User_High_Scalability_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Scalability_Description;
            }
        }

        public static string XenApp_HDX_User_High_Scalability_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Scalability_Name;
            }
        }

        public static string XenApp_HDX_User_High_Security_and_Lockdown_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Security_and_Lockdown_Description;
            }
        }

        public static string XenApp_HDX_User_High_Security_and_Lockdown_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_High_Security_and_Lockdown_Name;
            }
        }

        public static string XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Description
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Description;
            }
        }

        public static string XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Name
        {
            get
            {
                return Strings.Raw.XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Name;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.PublicResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw
        {
            private Raw()
            {
            }



            public static string User_Prereq_String
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("User_Prereq_String", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_High_Fidelity_User_Experience_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_High_Fidelity_User_Experience_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_High_Fidelity_User_Experience_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_High_Fidelity_User_Experience_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_High_Scalability_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_High_Scalability_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_High_Scalability_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_High_Scalability_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_Computer_Optimized_bandwidth_usage_for_WAN_users_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Fidelity_User_Experience_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Fidelity_User_Experience_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Fidelity_User_Experience_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Fidelity_User_Experience_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Scalability_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Scalability_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Scalability_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Scalability_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Security_and_Lockdown_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Security_and_Lockdown_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_High_Security_and_Lockdown_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_High_Security_and_Lockdown_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Description
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Description", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }

            public static string XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Name
            {
                get
                {
                    return global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.ResourceManager.GetString("XenApp_HDX_User_Optimized_bandwidth_usage_for_WAN_users_Name", global::Obrotro.BuiltInTemplates.XAXDTemplates.Resources.Strings.Culture);
                }
            }
        }
    }
}
