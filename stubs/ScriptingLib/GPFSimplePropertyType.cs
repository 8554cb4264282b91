// Stand-in for a property type of a schema that is not an enumeration (ScriptingLib).
namespace ScriptingLib
{
    public class GPFSimplePropertyType : IGPFPropertyType
    {
        internal GPFSimplePropertyType(string name, GPFPropertyType kind)
        {
            Name = name;
            PropertyType = kind;
        }

        public string Name { get; private set; }

        public GPFPropertyType PropertyType { get; private set; }
    }
}
