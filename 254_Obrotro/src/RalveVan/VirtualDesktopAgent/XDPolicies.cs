/*
 * Defines three tri-state setting enums, each with NotConfigured as zero and differing only in the
 * names of values one and two.
 */
#pragma warning disable 1591

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public enum State
    {
        /// <summary>
        /// Being zero, NotConfigured is what an unassigned field of this type holds by default.
        /// </summary>
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2,
    }

    public enum StateAllowed
    {
        NotConfigured = 0,
        Allowed = 1,
        Prohibited = 2,
    }

    public enum StateDefault
    {
        NotConfigured = 0,
        Enabled = 1,
        UseDefault = 2,
    }
}
