namespace Obrotro.GroupPolicy.Schema.Resources
{
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SimpleMultiStringEditStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private SimpleMultiStringEditStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    var temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Schema.Resources.SimpleMultiStri" +
                            "ngEditStrings", typeof(SimpleMultiStringEditStrings).Assembly);
                    resourceMan = temp;       
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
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

        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public class Raw
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            private Raw()
            {
            }

            public static string AcceptButton
            {
                get
                {
                    return ResourceManager.GetString("AcceptButton", Culture);
                }
            }

            public static string CancelButton
            {
                get
                {
                    return ResourceManager.GetString("CancelButton", Culture);
                }
            }

            public static string DeleteButton
            {
                get
                {
                    return ResourceManager.GetString("DeleteButton", Culture);
                }
            }

            public static string DeleteCaption
            {
                get
                {
                    return ResourceManager.GetString("DeleteCaption", Culture);
                }
            }

            public static string DeleteMessage
            {
                get
                {
                    return ResourceManager.GetString("DeleteMessage", Culture);
                }
            }

            public static string EditButton
            {
                get
                {
                    return ResourceManager.GetString("EditButton", Culture);
                }
            }

            public static string MoveDownButton
            {
                get
                {
                    return ResourceManager.GetString("MoveDownButton", Culture);
                }
            }

            public static string MoveUpButton
            {
                get
                {
                    return ResourceManager.GetString("MoveUpButton", Culture);
                }
            }

            public static string NewButton
            {
                get
                {
                    return ResourceManager.GetString("NewButton", Culture);
                }
            }
        }
        public static string AcceptButton
        {
            get
            {
                return Raw.AcceptButton;
            }
        }

        public static string CancelButton
        {
            get
            {
                return Raw.CancelButton;
            }
        }

        public static string DeleteButton
        {
            get
            {
                return Raw.DeleteButton;
            }
        }

        public static string DeleteCaption
        {
            get
            {
                return Raw.DeleteCaption;
            }
        }

        public static string DeleteMessage(string itemName)
        {
            return Format(Raw.DeleteMessage, new object[] { itemName});
        }

        public static string EditButton
        {
            get
            {
                return Raw.EditButton;
            }
        }

        public static string MoveDownButton
        {
            get
            {
                return Raw.MoveDownButton;
            }
        }

        public static string MoveUpButton
        {
            get
            {
                return Raw.MoveUpButton;
            }
        }

        public static string NewButton
        {
            get
            {
                return Raw.NewButton;
            }
        }
    }
}
