/*
 * Immutable triple of name, value and target strings, all set once by the constructor and
 * unchecked, so any may be null.
 */
namespace com.obrotro.wing.core.xmlclient.util
{
    public class NameValueTargetTriplet
    {
        public NameValueTargetTriplet(string name, string value, string target)
        {
            Name = name;
            Value = value;
            Target = target;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string Target { get; private set; }
    }
}
