// Stand-in for an input of a schema type (ScriptingLib): its named, typed parameters.
using System.Collections;
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFInputType : IGPFInputType
    {
        private GPFParameterType[] _parameters;

        public string Name { get; private set; }

        public IEnumerable Parameters
        {
            get { return _parameters; }
        }

        internal static GPFInputType Read(GPFSchema schema, XElement element)
        {
            return new GPFInputType
            {
                Name = (string)element.Attribute("name"),
                _parameters = element.Elements("Parameter")
                    .Select(p => new GPFParameterType((string)p.Attribute("name"), schema.PropertyType((string)p.Attribute("type"))))
                    .ToArray()
            };
        }
    }
}
