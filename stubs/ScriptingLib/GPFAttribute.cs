// Stand-in for a filter attribute of a policy document (ScriptingLib): the evidence that filter
// expressions read, described by the parameters of its inputs.
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    /// <summary>
    /// Holds one input per input of its type; Write and Read map it to and from an Attribute
    /// element, and Read looks the type up by its full name.
    /// </summary>
    public class GPFAttribute : IGPFAttribute, IGPFNamed
    {
        private readonly GPFInputCollection _inputs = new GPFInputCollection();

        internal GPFAttribute(string name, GPFObjectType type)
        {
            Name = name;
            Type = type;
            foreach (GPFInputType input in type.Inputs)
            {
                _inputs.Create(input.Name);
            }
        }

        public string Name { get; private set; }

        public IGPFObjectType Type { get; private set; }

        public IGPFInputCollection Inputs
        {
            get { return _inputs; }
        }

        internal XElement Write()
        {
            return new XElement("Attribute", new XAttribute("name", Name), new XAttribute("type", Type.Namespace + "." + Type.Name), _inputs.Items.Select(i => i.Write()));
        }

        internal static GPFAttribute Read(GPFDocument document, XElement element)
        {
            var attribute = new GPFAttribute((string)element.Attribute("name"), new GPFObjectType(string.Empty, string.Empty));
            attribute.Type = document.LookupType((string)element.Attribute("type"));
            foreach (var i in element.Elements("Input"))
            {
                attribute._inputs.Add(GPFInput.Read(i));
            }

            return attribute;
        }
    }
}
