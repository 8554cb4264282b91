using System;

namespace Obrotro.GroupPolicy.Utilities.Serialization
{
    /// <summary>
    /// Names the convention under which values of the marked enum are serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class SerializingAsAttribute : Attribute
    {
        public SerializingAsAttribute(NamingConventions convention)
        {
            Convention = convention;
        }

        public NamingConventions Convention { get; private set; }
    }
}
