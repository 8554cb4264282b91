// Stand-in for the scripting library's named text (ScriptingLib) that documents, groups, settings
// and schema types carry as metadata.
namespace ScriptingLib
{
    public class GPFMetaDataString : IGPFMetaDataString, IGPFNamed
    {
        private readonly GPFMetaDataCollection _owner;

        internal GPFMetaDataString(GPFMetaDataCollection owner, string name, string text)
        {
            _owner = owner;
            Name = name;
            Text = text;
        }

        public string Name { get; private set; }

        public string Text { get; set; }

        public void Delete()
        {
            _owner.Remove(this);
        }
    }
}
