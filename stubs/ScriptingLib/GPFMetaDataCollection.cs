// Stand-in for the scripting library's metadata collection (ScriptingLib).
namespace ScriptingLib
{
    public class GPFMetaDataCollection : GPFCollection<GPFMetaDataString>, IGPFMetaDataCollection
    {
        public IGPFMetaDataString this[object index]
        {
            get { return Get(index); }
        }

        internal GPFMetaDataString Create(string name, string text)
        {
            var item = new GPFMetaDataString(this, name, text);
            Add(item);
            return item;
        }
    }
}
