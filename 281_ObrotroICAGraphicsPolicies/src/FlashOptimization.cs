/*
 * Three Flash optimization modes; zero, the enum default, means no optimization.
 */
namespace Obrotro.ICA.GraphicsPolicies
{
    public enum FlashOptimization
    {
        NoOptimization = 0,
        AllConnections = 1,
        RestrictedBandwidth = 2
    }
}
