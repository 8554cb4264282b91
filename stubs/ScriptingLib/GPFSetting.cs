// Stand-in for a setting of a policy document (ScriptingLib): a name, its schema type, metadata
// and the inputs whose parameters hold its values.
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFSetting : IGPFSetting, IGPFNamed
    {
        private readonly GPFMetaDataCollection _metaData = new GPFMetaDataCollection();
        private readonly GPFObjectType _type;

        internal GPFSetting(string name, GPFObjectType type)
        {
            Name = name;
            _type = type;
            InputItems = new GPFInputCollection();
        }

        internal GPFSettingCollection Owner { get; set; }

        internal GPFInputCollection InputItems { get; private set; }

        public string Name { get; set; }

        public IGPFObjectType Type
        {
            get { return _type; }
        }

        public IGPFMetaDataCollection MetaData
        {
            get { return _metaData; }
        }

        public IGPFInputCollection Inputs
        {
            get { return InputItems; }
        }

        public IGPFMetaDataString CreateMetaDataString(string name, string text)
        {
            return _metaData.Create(name, text);
        }

        public void Delete()
        {
            if (Owner != null)
            {
                Owner.Remove(this);
                Owner = null;
            }
        }

        internal XElement Write()
        {
            return new XElement("Setting",
                new XAttribute("name", Name),
                new XAttribute("type", _type.Namespace + "." + _type.Name),
                _metaData.Write(),
                InputItems.Items.Select(i => i.Write()));
        }

        internal static GPFSetting Read(GPFDocument document, XElement element)
        {
            var setting = new GPFSetting((string)element.Attribute("name"), document.LookupType((string)element.Attribute("type")));
            setting._metaData.Read(element);

            foreach (var i in element.Elements("Input"))
            {
                setting.InputItems.Add(GPFInput.Read(i));
            }

            return setting;
        }
    }
}
