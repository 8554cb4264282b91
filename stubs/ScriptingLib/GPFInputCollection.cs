// Stand-in for the scripting library's input collection (ScriptingLib).
namespace ScriptingLib
{
    public class GPFInputCollection : GPFCollection<GPFInput>, IGPFInputCollection
    {
        public IGPFInput this[object index]
        {
            get { return Get(index); }
        }

        internal GPFInput Create(string name)
        {
            var item = new GPFInput(name);
            Add(item);
            return item;
        }
    }
}
