// Stand-in for a group of a policy document (ScriptingLib): a name, a description, metadata, an
// optional filter, settings and subgroups.
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFGroup : IGPFGroup, IGPFNamed
    {
        private readonly GPFGroupCollection _groups = new GPFGroupCollection();
        private readonly GPFSettingCollection _settings = new GPFSettingCollection();
        private readonly GPFMetaDataCollection _metaData = new GPFMetaDataCollection();
        private readonly GPFGroup _parent;

        internal GPFGroup(string name, GPFGroup parent)
        {
            Name = name;
            _parent = parent;
        }

        internal GPFGroupCollection Owner { get; set; }

        internal GPFGroupCollection SubGroups
        {
            get { return _groups; }
        }

        internal GPFFilter FilterObject { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public IGPFGroup Parent
        {
            get { return _parent; }
        }

        public IGPFGroupCollection Groups
        {
            get { return _groups; }
        }

        public IGPFSettingCollection Settings
        {
            get { return _settings; }
        }

        public IGPFMetaDataCollection MetaData
        {
            get { return _metaData; }
        }

        public IGPFFilter Filter
        {
            get { return FilterObject; }
        }

        public IGPFGroup CreateGroup(string name)
        {
            var group = new GPFGroup(name, this);
            _groups.Insert(_groups.Count + 1, group);
            return group;
        }

        public IGPFSetting CreateSetting(string name, IGPFObjectType type)
        {
            var setting = new GPFSetting(name, (GPFObjectType)type);
            foreach (GPFInputType input in setting.Type.Inputs)
            {
                setting.InputItems.Create(input.Name);
            }

            _settings.Append(setting);
            return setting;
        }

        public IGPFMetaDataString CreateMetaDataString(string name, string text)
        {
            return _metaData.Create(name, text);
        }

        public IGPFFilter CreateFilter()
        {
            FilterObject = new GPFFilter(this);
            return FilterObject;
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
            return new XElement("Group",
                new XAttribute("name", Name),
                Description == null ? null : new XAttribute("description", Description),
                _metaData.Write(),
                FilterObject == null ? null : FilterObject.Write(),
                _settings.Items.Select(s => s.Write()),
                _groups.Items.Select(g => g.Write()));
        }

        internal static GPFGroup Read(GPFDocument document, XElement element, GPFGroup parent)
        {
            var group = new GPFGroup((string)element.Attribute("name"), parent) { Description = (string)element.Attribute("description") };
            group._metaData.Read(element);

            var filter = element.Element("Filter");
            if (filter != null)
            {
                group.FilterObject = GPFFilter.Read(group, filter);
            }

            foreach (var s in element.Elements("Setting"))
            {
                group._settings.Append(GPFSetting.Read(document, s));
            }

            foreach (var g in element.Elements("Group"))
            {
                group._groups.Insert(group._groups.Count + 1, Read(document, g, group));
            }

            return group;
        }
    }
}
