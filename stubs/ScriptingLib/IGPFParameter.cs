// Stand-in for the scripting library's IGPFParameter interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFParameter
    {
        string Name { get; }
        object Value { get; }
        void SetValue(GPFParameterValueType type, object value);
        void SetExpression(string expression);
        void SetStringValue(string value);
        void SetIntegerValue(int value);
    }
}
