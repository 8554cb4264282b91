// Stand-in for the scripting library's setting collection (ScriptingLib). Appending a setting
// that belongs to another group moves it here.
namespace ScriptingLib
{
    public class GPFSettingCollection : GPFCollection<GPFSetting>, IGPFSettingCollection
    {
        public IGPFSetting this[object index]
        {
            get { return Get(index); }
        }

        public void Append(IGPFSetting setting)
        {
            var item = (GPFSetting)setting;
            if (item.Owner != null)
            {
                item.Owner.Remove(item);
            }

            item.Owner = this;
            Add(item);
        }
    }
}
