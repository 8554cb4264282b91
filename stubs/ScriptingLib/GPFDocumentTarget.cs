// Stand-in for the scripting library's GPFDocumentTarget enumeration (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public enum GPFDocumentTarget { gpfComputerTargeting = 1, gpfUserTargeting = 2, gpfTargetIsComputer = 1, gpfTargetIsUser = 2, GPFTarget_RESULTANT = 3, TemplateImportFile = 4 }
}
