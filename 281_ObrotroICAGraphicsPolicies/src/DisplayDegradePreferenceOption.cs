/*
 * Chooses whether color depth or resolution is degraded; zero selects color depth.
 */
namespace Obrotro.ICA.GraphicsPolicies
{
    public enum DisplayDegradePreferenceOption
    {
        ColorDepth = 0,
        Resolution = 1
    }
}
