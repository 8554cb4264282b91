// Stand-in for the scripting library's GPFLogEntryType enumeration (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public enum GPFLogEntryType { gpfLogInformation = 0, gpfLogWarning = 1, gpfLogError = 2 }
}
