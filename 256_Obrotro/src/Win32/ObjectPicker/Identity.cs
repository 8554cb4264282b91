namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// A user or group account chosen in the object picker.
    /// </summary>
    public sealed class Identity
    {
        internal Identity(string name, string id, bool isGroup, bool isLocal)
        {
            Name = name;
            Id = id;
            IsGroup = isGroup;
            IsLocal = isLocal;
        }

        /// <summary>
        /// The account name, DOMAIN\name (the computer's name for a local account).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The account's security identifier in its string form.
        /// </summary>
        public string Id { get; private set; }

        public bool IsGroup { get; private set; }

        /// <summary>
        /// True for an account of the target computer rather than of a domain.
        /// </summary>
        public bool IsLocal { get; private set; }
    }
}
