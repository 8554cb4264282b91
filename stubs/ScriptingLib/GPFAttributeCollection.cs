// Stand-in for the scripting library's collection of a document's attributes (ScriptingLib).
namespace ScriptingLib
{
    public class GPFAttributeCollection : GPFCollection<GPFAttribute>, IGPFAttributeCollection
    {
        public IGPFAttribute this[object index]
        {
            get { return Get(index); }
        }
    }
}
