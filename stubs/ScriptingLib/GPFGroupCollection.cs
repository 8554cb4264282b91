// Stand-in for the scripting library's group collection (ScriptingLib).
namespace ScriptingLib
{
    public class GPFGroupCollection : GPFCollection<GPFGroup>, IGPFGroupCollection
    {
        public IGPFGroup this[object index]
        {
            get { return Get(index); }
        }

        public void Insert(int index, IGPFGroup group)
        {
            var item = (GPFGroup)group;
            if (item.Owner != null && item.Owner != this)
            {
                item.Owner.Remove(item);
            }

            item.Owner = this;
            InsertAt(index, item);
        }
    }
}
