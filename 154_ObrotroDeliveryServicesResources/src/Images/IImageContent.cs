/*
 * Pairs raw image bytes with the format they are stored in.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public interface IImageContent
    {
        byte[] Content { get; }
        ImageFormat Format { get; }
    }
}
