/*
 * Progressive compression levels; 1 is skipped, so casting 1 gives an unnamed value.
 */
namespace Obrotro.ICA.GraphicsPolicies
{
    public enum ProgressiveCompressionLevelOption
    {
        None = 0,
        UltraHigh = 2,
        VeryHigh = 3,
        High = 4,
        Medium = 5,
        Low = 6
    }
}
