// Stand-in for the RSoP interop library's component factory (ObrotroRsopInteropLib): it collects
// the filter evidence (name and value) that a planning-mode calculation evaluates filters against,
// and is handed to the policy engine as its component factory.
using System.Collections.Generic;
using ScriptingLib;

namespace ObrotroRsopInteropLib
{
    public class ObrotroRSoPComponentFactoryClass : IGPFComponentFactory
    {
        private readonly Dictionary<string, object> _evidence = new Dictionary<string, object>();

        public void AddFilterEvidence(string name, object value)
        {
            _evidence[name] = value;
        }

        public IDictionary<string, object> Evidence
        {
            get { return _evidence; }
        }
    }
}
