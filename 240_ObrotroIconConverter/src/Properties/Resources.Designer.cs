//------------------------------------------------------------------------------
// Strongly typed access to Obrotro.IconConverter.Properties.Resources.resx, in the style of the
// project's other resource classes: format strings become methods.
//------------------------------------------------------------------------------

namespace Obrotro.IconConverter.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _culture;
        
        protected Resources()
        {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    _resourceManager = new global::System.Resources.ResourceManager("Obrotro.IconConverter.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }
        
        internal static string Format(string format, params object[] args) {
            return string.Format(Culture, format, args);
        }
        
        /// <summary>
        /// Looks up a localized string similar to The size must be between 1x1 and 256x256 pixels..
        /// </summary>
        internal static string InvalidSize {
            get {
                return ResourceManager.GetString("InvalidSize", _culture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to The data is not in .ico format..
        /// </summary>
        internal static string NotIcoFormat {
            get {
                return ResourceManager.GetString("NotIcoFormat", _culture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to The colour depth must be 1, 4, 8, 16, 24 or 32 bits per pixel..
        /// </summary>
        internal static string InvalidColorDepth {
            get {
                return ResourceManager.GetString("InvalidColorDepth", _culture);
            }
        }
        
        internal static string IconFormatString(int width, int height, short bpp) {
            return Format(Raw.IconFormatString, width, height, bpp);
        }
        
        internal class Raw {
            
            private Raw() {
            }
            
            /// <summary>
            /// Looks up a localized string similar to {0}x{1}, {2} bpp.
            /// </summary>
            internal static string IconFormatString {
                get {
                    return Resources.ResourceManager.GetString("IconFormatString", Resources.Culture);
                }
            }
        }
    }
}
