/*
 * Policy setting state; zero, the enum default, means not configured.
 */
namespace Obrotro.ICA.GraphicsPolicies
{
    public enum StateDefault
    {
        NotConfigured = 0,
        Enabled = 1,
        UseDefault = 2,
    }
}
