// Stand-in for the scripting library's IGPFDocumentCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFDocumentCollection : IEnumerable { void Append(IGPFDocument document); int Count { get; } }
}
