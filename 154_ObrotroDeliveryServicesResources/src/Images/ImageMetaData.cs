/*
 * Describes an image by an integer size and a color depth.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public class ImageMetaData
    {
        public int Size { get; set; }
        public int ColorDepth { get; set; }
    }
}
