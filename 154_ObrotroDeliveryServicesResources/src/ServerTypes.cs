/*
 * Names server types as static readonly strings read at run time; the empty public constructor
 * creates instances that hold no state.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class ServerTypes
    {
        public static readonly string Win32 = "win32";
        public static readonly string Videoframe = "videoframe";
        public static readonly string X = "x";
        public static readonly string Java = "java";
        public static readonly string Viewsoft = "viewsoft";
        public static readonly string All = "all";

        public ServerTypes()
        {
        }
    }
}
