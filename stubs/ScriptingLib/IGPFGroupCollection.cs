// Stand-in for the scripting library's IGPFGroupCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFGroupCollection : IEnumerable
    {
        IGPFGroup this[object index] { get; }
        int Count { get; }
        void Insert(int index, IGPFGroup group);
    }
}
