// Stand-in for a parameter of a schema type's input (ScriptingLib): its name and property type.
namespace ScriptingLib
{
    public class GPFParameterType : IGPFParameterType
    {
        internal GPFParameterType(string name, IGPFPropertyType propertyType)
        {
            Name = name;
            PropertyType = propertyType;
        }

        public string Name { get; private set; }

        public IGPFPropertyType PropertyType { get; private set; }
    }
}
