using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.MediaPrompt.Internal
{
    /// <summary>
    /// Shell interfaces that the folder browser interop hands back.
    /// </summary>
    internal static class FileDialogNative2
    {
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
        public interface IShellItem
        {
        }
    }
}
