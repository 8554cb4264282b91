// Stand-in for a type of a schema (ScriptingLib): an administrator setting type or an attribute
// type, with its metadata and its inputs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFObjectType : IGPFObjectType
    {
        private readonly GPFMetaDataCollection _metaData = new GPFMetaDataCollection();
        private readonly List<GPFInputType> _inputs = new List<GPFInputType>();

        internal GPFObjectType(string ns, string name)
        {
            Namespace = ns;
            Name = name;
        }

        public string Name { get; private set; }

        public string Namespace { get; private set; }

        public IGPFMetaDataCollection MetaData
        {
            get { return _metaData; }
        }

        public IEnumerable Inputs
        {
            get { return _inputs; }
        }

        internal static GPFObjectType Read(GPFSchema schema, XElement element)
        {
            var type = new GPFObjectType(schema.Namespace, (string)element.Attribute("name"));
            type._metaData.Read(element);

            type._inputs.AddRange(element.Elements("Input").Select(i => GPFInputType.Read(schema, i)));
            return type;
        }
    }
}
