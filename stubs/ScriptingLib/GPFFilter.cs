// Stand-in for the filter of a group (ScriptingLib): elements joined by a logical type ("and" or
// "or"), with the text that a report puts before them.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFFilter : IGPFFilter
    {
        private readonly GPFGroup _group;

        internal GPFFilter(GPFGroup group)
        {
            _group = group;
            Elements = new List<GPFFilterElement>();
        }

        internal List<GPFFilterElement> Elements { get; private set; }

        public string LogicalType { get; set; }

        public string ReportingStartingValue { get; set; }

        public IGPFFilterElement CreateElement(string expression)
        {
            var element = new GPFFilterElement { Expression = expression };
            Elements.Add(element);
            return element;
        }

        public void Delete()
        {
            if (_group.FilterObject == this)
            {
                _group.FilterObject = null;
            }
        }

        internal XElement Write()
        {
            return new XElement("Filter",
                LogicalType == null ? null : new XAttribute("logicalType", LogicalType),
                ReportingStartingValue == null ? null : new XAttribute("reportingStartingValue", ReportingStartingValue),
                Elements.Select(e => e.Write()));
        }

        internal static GPFFilter Read(GPFGroup group, XElement element)
        {
            var filter = new GPFFilter(group)
            {
                LogicalType = (string)element.Attribute("logicalType"),
                ReportingStartingValue = (string)element.Attribute("reportingStartingValue")
            };
            filter.Elements.AddRange(element.Elements("Element").Select(GPFFilterElement.Read));
            return filter;
        }
    }
}
