// Stand-in for an enumeration of a schema (ScriptingLib): its metadata and its named values.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFEnumerationType : IGPFEnumerationType
    {
        private readonly GPFMetaDataCollection _metaData = new GPFMetaDataCollection();
        private readonly List<GPFNamedValue> _members = new List<GPFNamedValue>();

        private GPFEnumerationType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public GPFPropertyType PropertyType
        {
            get { return GPFPropertyType.enum_plt; }
        }

        public IGPFMetaDataCollection MetaData
        {
            get { return _metaData; }
        }

        public IEnumerable Members
        {
            get { return _members; }
        }

        internal static GPFEnumerationType Read(XElement element)
        {
            var enumeration = new GPFEnumerationType((string)element.Attribute("name"));
            enumeration._metaData.Read(element);

            foreach (var m in element.Elements("Member"))
            {
                enumeration._members.Add(new GPFNamedValue((string)m.Attribute("name"), int.Parse((string)m.Attribute("value"), CultureInfo.InvariantCulture)));
            }

            return enumeration;
        }
    }
}
