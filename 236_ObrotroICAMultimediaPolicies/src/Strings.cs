/*
 * Enumerations for policy setting values: three-way choices whose first member marks a setting
 * left unconfigured, plus audio quality and Flash behavior levels.
 */
namespace Obrotro.ICA.MultimediaPolicies
{
    public enum State
    {
        /// <summary>
        /// As the zero member, this is the value an unassigned State field holds.
        /// </summary>
        NotConfigured, // 0
        Enabled,       // 1
        Disabled,      // 2
    }

    public enum StateAllowed
    {
        NotConfigured,
        Allowed,
        Prohibited,
    }

    public enum StateDefault
    {
        NotConfigured,
        Enabled,
        UseDefault,
    }

    public enum AudioQualityOption
    {
        Low,    // 0
        Medium, // 1
        High,   // 2
    }

    public enum FlashBehaviorOption
    {
        Disable, // 0
        Enable,  // 1
        Block,   // 2
    }
}
