using System.Collections.Generic;

namespace com.obrotro.wing
{
    /// <summary>
    /// An override of an AppLaunchInfo.  The ordinary System settings are configured on one AppLaunchInfo.
    /// Then resource-specific overrides can be configured on a LaunchOverride object,
    /// which can be converted to an AppLaunchInfo.  Each parameter can be assigned only once.
    /// </summary>
    public class LaunchOverride : AppLaunchInfo
    {
        protected static readonly string key_TWIDisableSessionSharing = "TWIDisableSessionSharing";
        protected static readonly string key_enableSessionSharing = "EnableSessionSharing";

        private HashSet<string> alreadyAssigned = new HashSet<string>();

        public LaunchOverride()
        {
            // Defaults are written straight into parameters, bypassing setParameter, so they do
            // not count as assigned and can still be overridden once.
            parameters[key_TWIDisableSessionSharing] = false;
            parameters[key_enableSessionSharing] = true;
        }

        protected internal override void setParameter(string key, object value)
        {
            // Each key is accepted only once. Later assignments, including those from UpdateWith,
            // are silently ignored.
            if (!alreadyAssigned.Contains(key))
            {
                base.setParameter(key, value);
                alreadyAssigned.Add(key);
            }
        }

        /// <summary>
        /// Create an AppLaunchinfo from the LaunchOverride.  This is generally not required in the API and is only for internal use.
        /// </summary>
        /// <returns>The generated AppLaunchInfo.</returns>
        public AppLaunchInfo convertToAppLaunchInfo()
        {
            var ret = new AppLaunchInfo();
            // Copies every parameter, defaults included, through AppLaunchInfo's own setParameter,
            // so the result has no once-only rule.
            foreach (var entry in this.parameters)
            {
                ret.setParameter(entry.Key, entry.Value);
            }
            return ret;
        }

        /// <summary>
        /// Setting of whether to disable session sharing.
        /// </summary>
        public
        bool? TWIDisableSessionSharing
        {
            get { return (bool?)getParameter(key_TWIDisableSessionSharing); }
            set { setParameter(key_TWIDisableSessionSharing, value); }
        }

        /// <summary>
        /// Setting of whether session sharing is enabled.
        /// </summary>
        public
        bool? EnableSessionSharing
        {
            get { return (bool?)getParameter(key_enableSessionSharing); }
            set { setParameter(key_enableSessionSharing, value); }
        }

        public override string ToString()
        {
            var ret = "LaunchOverride\nDerived from ";
            ret += base.ToString();
            return ret;
        }

        public void UpdateWith(LaunchOverride additionalLaunchOverride)
        {
            if (additionalLaunchOverride == null)
            {
                return;
            }

            // Copies only keys the other override explicitly assigned, with non-null values. Keys
            // already assigned here keep their current values.
            foreach (var parameter in additionalLaunchOverride.alreadyAssigned)
            {
                var value = additionalLaunchOverride.getParameter(parameter);
                if (value != null)
                {
                    setParameter(parameter, value);
                }
            }
        }
    }
}
