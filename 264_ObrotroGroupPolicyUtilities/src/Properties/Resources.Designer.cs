namespace Obrotro.GroupPolicy.Utilities.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _culture;

        // Don't want to accidentally create instances/copies of this
        private Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Utilities.Properties.Resources", typeof(Resources).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// This may be useful if a non-Current culture is needed.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return Resources._culture;
            }
            set
            {
                Resources._culture = value;
            }
        }

        /// <summary>
        /// Returns the formatted resource string.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
          return string.Format(Culture, format, args);
        }

        public static string ProductDisplayName_AD
        {
            get
            {
                return Resources.Raw.ProductDisplayName_AD;
            }
        }
        
        public static string ProductDisplayName_XA
        {
            get
            {
                return Resources.Raw.ProductDisplayName_XA;
            }
        }
        
        public static string ProductDisplayName_XD
        {
            get
            {
                return Resources.Raw.ProductDisplayName_XD;
            }
        }
        
        public static string VersionDisplayName_XD5_0
        {
            get
            {
                return Resources.Raw.VersionDisplayName_XD5_0;
            }
        }
        
        public static string VersionDisplayName_XD5_2
        {
            get
            {
                return Resources.Raw.VersionDisplayName_XD5_2;
            }
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        public class Raw
        {
            // Don't want to accidentally create instances/copies of this
            private Raw()
            {
            }
        
            public static string ProductDisplayName_AD
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProductDisplayName_AD", Resources.Culture);
                }
            }
        
            public static string ProductDisplayName_XA
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProductDisplayName_XA", Resources.Culture);
                }
            }
        
            public static string ProductDisplayName_XD
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProductDisplayName_XD", Resources.Culture);
                }
            }
        
            public static string VersionDisplayName_XD5_0
            {
                get
                {
                    return Resources.ResourceManager.GetString("VersionDisplayName_XD5_0", Resources.Culture);
                }
            }
        
            public static string VersionDisplayName_XD5_2
            {
                get
                {
                    return Resources.ResourceManager.GetString("VersionDisplayName_XD5_2", Resources.Culture);
                }
            }
        }
    }
}
