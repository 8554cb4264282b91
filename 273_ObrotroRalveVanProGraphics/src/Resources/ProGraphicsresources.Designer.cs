using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Obrotro.RalveVan.ProGraphics.Resources
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class ProGraphicsresources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ProGraphicsresources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Obrotro.RalveVan.ProGraphics.Resources.ProGraphicsresources", typeof(ProGraphicsresources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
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

        public static string Category_ProGraphics
        {
            get
            {
                return ResourceManager.GetString("Category_ProGraphics", resourceCulture);
            }
        }

        public static string Category_VirtualDesktopAgent
        {
            get
            {
                return ResourceManager.GetString("Category_VirtualDesktopAgent", resourceCulture);
            }
        }

        public static string MaxQuality_Label
        {
            get
            {
                return ResourceManager.GetString("MaxQuality_Label", resourceCulture);
            }
        }

        public static string MinMax_Quality
        {
            get
            {
                return ResourceManager.GetString("MinMax_Quality", resourceCulture);
            }
        }

        public static string MinQuality_Label
        {
            get
            {
                return ResourceManager.GetString("MinQuality_Label", resourceCulture);
            }
        }

        public static string ProGraphics_Explanation
        {
            get
            {
                return ResourceManager.GetString("ProGraphics_Explanation", resourceCulture);
            }
        }

        public static string ProGraphics_Name
        {
            get
            {
                return ResourceManager.GetString("ProGraphics_Name", resourceCulture);
            }
        }

        public static string Validation_MinGreaterThanMax
        {
            get
            {
                return ResourceManager.GetString("Validation_MinGreaterThanMax", resourceCulture);
            }
        }

        public static string Validation_Msg
        {
            get
            {
                return ResourceManager.GetString("Validation_Msg", resourceCulture);
            }
        }

        public static string Validation_ValueOutOfRange
        {
            get
            {
                return ResourceManager.GetString("Validation_ValueOutOfRange", resourceCulture);
            }
        }
    }
}
