/*
 * A plain settable record of one IIS application: virtual path, name, application pool and folder.
 */
namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    public class IISApplication
    {
        public string VirtualPath { get; set; }
        public string Name { get; set; }
        public string AppPool { get; set; }
        public string Folder { get; set; }
    }
}
