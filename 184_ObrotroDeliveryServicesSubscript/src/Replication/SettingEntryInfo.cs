namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    using System;

    /// <summary>
    /// Class used to transfer entry info across the wire.
    /// This class is wire-format sensitive.
    /// Do not modify any member type or order
    /// Only add members to the end of the class; do not add methods.
    /// </summary>
    [Serializable]
    public class SettingEntryInfo : IComparable<SettingEntryInfo>
    {
        #region Public Fields
        /// <summary>
        /// The key.
        /// </summary>
        public string Key;

        /// <summary>
        /// The version.
        /// </summary>
        public uint Sequence;
        #endregion Public Fields

        #region Public Methods and Operators

        /// <summary>
        /// The compare to.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int CompareTo(SettingEntryInfo other)
        {
            // Ordering is by key only, ordinal and case-sensitive; Sequence plays no part, so two
            // entries with the same key compare equal. A null other throws.
            return string.CompareOrdinal(this.Key, other.Key);
        }
        #endregion
    }
}
