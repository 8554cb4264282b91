// Stand-in for the scripting library's IGPFSettingCollection interface (ScriptingLib), with the members its callers use.
using System.Collections;

namespace ScriptingLib
{
    public interface IGPFSettingCollection : IEnumerable
    {
        IGPFSetting this[object index] { get; }
        int Count { get; }
        void Append(IGPFSetting setting);
    }
}
