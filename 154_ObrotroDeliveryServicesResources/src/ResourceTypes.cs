/*
 * Holds resource type identifiers as const strings; being const, their values are copied into each
 * referencing assembly at build time.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public static class ResourceTypes
    {
        public const string Application = "Obrotro.MPS.Application";
        public const string Document = "Obrotro.MPS.Document";
        public const string Desktop = "Obrotro.MPS.Desktop";
        public const string Folder = "Obrotro.Folder";
        public const string Session = "Obrotro.MPS.Session";
        public const string CurrentSessions = "Obrotro.MPS.CurrentSessions";
    }
}
