using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.GroupPolicy.Filters.Resources
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [DebuggerNonUserCode]
    internal class BranchRepeaterFilterStrings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _culture;

        private BranchRepeaterFilterStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null)) _resourceManager = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Filters.Resources.BranchRepeaterFilterStrings", typeof(BranchRepeaterFilterStrings).Assembly);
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

        public static string FilterElementEditor_Allow { get { return Raw.FilterElementEditor_Allow; } }
        public static string FilterElementEditor_Deny { get { return Raw.FilterElementEditor_Deny; } }
        public static string FilterElementEditor_ModeLabel { get { return Raw.FilterElementEditor_ModeLabel; } }

        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [DebuggerNonUserCode]
        public class Raw
        {
            private Raw()
            {
            }
            public static string FilterElementEditor_Allow { get { return ResourceManager.GetString("FilterElementEditor_Allow", Culture); } }
            public static string FilterElementEditor_Deny { get { return ResourceManager.GetString("FilterElementEditor_Deny", Culture); } }
            public static string FilterElementEditor_ModeLabel { get { return ResourceManager.GetString("FilterElementEditor_ModeLabel", Culture); } }

        }
    }
}
