// Stand-in for the scripting library's metadata collection (ScriptingLib).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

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

        /// <summary>
        /// The MetaData elements that stand for the items in the XML form.
        /// </summary>
        internal IEnumerable<XElement> Write()
        {
            return Items.Select(m => new XElement("MetaData", new XAttribute("name", m.Name), m.Text));
        }

        /// <summary>
        /// Adds the items that the element's MetaData children hold.
        /// </summary>
        internal void Read(XElement element)
        {
            foreach (var m in element.Elements("MetaData"))
            {
                Create((string)m.Attribute("name"), m.Value);
            }
        }
    }
}
