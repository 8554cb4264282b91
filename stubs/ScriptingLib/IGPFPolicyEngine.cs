// Stand-in for the scripting library's IGPFPolicyEngine interface (ScriptingLib), with the members its callers use.
namespace ScriptingLib
{
    public interface IGPFPolicyEngine
    {
        IGPFDocumentCollection Documents { get; }
        IGPFLog MergePolicy(int flags);
        IGPFDocument ResultantSetOfPolicy { get; }
    }
}
