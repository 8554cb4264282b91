/*
 * Names JPEG quality levels; the stored numbers don't follow the quality order, so compare by
 * name.
 */
namespace Obrotro.ICA.GraphicsPolicies
{
    public enum AdaptiveDisplayJpegQualityOption
    {
        UltraHigh = 3,
        VeryHigh = 4,
        High = 1,
        Normal = 0,
        Low = 2
    }
}
