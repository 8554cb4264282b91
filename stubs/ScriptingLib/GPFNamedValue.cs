// Stand-in for a named value of an enumeration (ScriptingLib).
namespace ScriptingLib
{
    public class GPFNamedValue : IGPFNamedValue
    {
        internal GPFNamedValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
