using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.GroupPolicy.Filters.Resources
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
    [DebuggerNonUserCode]
    internal class ClientNameFilterStrings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _culture;

        private ClientNameFilterStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null)) _resourceManager = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Filters.Resources.ClientNameFilterStrings", typeof(ClientNameFilterStrings).Assembly);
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

        public static string ClientName { get { return Raw.ClientName; } }

        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
        [DebuggerNonUserCode]
        public class Raw
        {
            private Raw()
            {
            }
            public static string ClientName { get { return ResourceManager.GetString("ClientName", Culture); } }
        }
    }
}
