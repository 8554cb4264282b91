using System;

namespace com.obrotro.sdk.security.ssl
{
    /// <summary>
    /// What an SSL connection expects of the other end: the name that its certificate must carry.
    /// Two models with the same name are equal.
    /// </summary>
    public class ConnectionModel
    {
        public ConnectionModel(String expectedServerName)
        {
            ExpectedServerName = expectedServerName;
        }

        public String ExpectedServerName { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as ConnectionModel;
            return other != null && String.Equals(other.ExpectedServerName, ExpectedServerName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ExpectedServerName == null ? 0 : ExpectedServerName.ToUpperInvariant().GetHashCode();
        }

        public override String ToString()
        {
            return ExpectedServerName;
        }
    }
}
