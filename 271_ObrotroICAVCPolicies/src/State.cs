namespace Obrotro.ICA.VCPolicies
{
        /// <summary>
        ///  Possible states: not configured, enabled or disabled ( default: not configured)
        /// </summary>
        public enum State
        {
            /// <summary>
            /// As the first member, this is 0, so default(State) is NotConfigured. Reordering would
            /// change that default.
            /// </summary>
            NotConfigured,
            Enabled,
            Disabled
        }

        /// <summary>
        ///  Possible states: not configured, allowed or prohibited ( default: not configured)
        /// </summary>
        public enum StateAllowed
        {
            /// <summary>
            /// As the first member, this is 0, so an unset StateAllowed reads as NotConfigured.
            /// </summary>
            NotConfigured,
            Allowed,
            Prohibited
        }

        /// <summary>
        ///  Possible states: not configured, enabled or use default ( default: not configured)
        /// </summary>
        public enum StateDefault
        {
            /// <summary>
            /// As the first member, this is 0, so an unset StateDefault reads as NotConfigured.
            /// Keep it first.
            /// </summary>
            NotConfigured,
            Enabled,
            UseDefault
        }
}
