// Stand-in for the scripting library's parameter collection (ScriptingLib).
namespace ScriptingLib
{
    public class GPFParameterCollection : GPFCollection<GPFParameter>, IGPFParameterCollection
    {
        public IGPFParameter this[object index]
        {
            get { return Get(index); }
        }
    }
}
