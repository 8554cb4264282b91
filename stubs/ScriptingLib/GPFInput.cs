// Stand-in for an input of a setting or attribute (ScriptingLib): named parameters.
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFInput : IGPFInput, IGPFNamed
    {
        private readonly GPFParameterCollection _parameters = new GPFParameterCollection();

        internal GPFInput(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IGPFParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public IGPFParameter CreateParameter(string name)
        {
            var parameter = new GPFParameter(name);
            _parameters.Add(parameter);
            return parameter;
        }

        internal XElement Write()
        {
            return new XElement("Input", new XAttribute("name", Name), _parameters.Items.Select(p => p.Write()));
        }

        internal static GPFInput Read(XElement element)
        {
            var input = new GPFInput((string)element.Attribute("name"));
            foreach (var p in element.Elements("Parameter"))
            {
                input._parameters.Add(GPFParameter.Read(p));
            }

            return input;
        }
    }
}
