// Stand-in for the scripting library's GPFPropertyType enumeration (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public enum GPFPropertyType { string_plt = 1, bool_plt = 2, int_plt = 3, multistring_plt = 4, enum_plt = 5, GPF_PT_ENUMINSTANCE = 5 }
}
