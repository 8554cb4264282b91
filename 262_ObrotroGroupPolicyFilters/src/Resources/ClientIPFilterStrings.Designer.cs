using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.GroupPolicy.Filters.Resources
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
    [DebuggerNonUserCode]
    internal class ClientIPFilterStrings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _culture;

        private ClientIPFilterStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null)) _resourceManager = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Filters.Resources.ClientIPFilterStrings", typeof(ClientIPFilterStrings).Assembly);
                return _resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }

        public static string ClientIP { get { return Raw.ClientIP; } }

        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
        [DebuggerNonUserCode]
        public class Raw
        {
            private Raw()
            {
            }
            public static string ClientIP { get { return ResourceManager.GetString("ClientIP", Culture); } }
        }
    }
}
