// Stand-in for the scripting library's GPFParameterValueType enumeration (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public enum GPFParameterValueType { gpfsvString = 1, gpfsvBoolean = 2, gpfsvComplex = 3, gpfsvSingleLineStringArray = 4, GPF_VT_STRING = 1, GPF_VT_BOOL = 2, GPF_VT_INT32 = 3, GPF_VT_INT = 3, GPF_VT_ARRAY_OF_STRING = 4 }
}
