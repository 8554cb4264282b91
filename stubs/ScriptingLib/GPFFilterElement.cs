// Stand-in for an element of a group's filter (ScriptingLib): its expression and the texts that
// describe it and its results in reports.
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFFilterElement : IGPFFilterElement
    {
        public string Description { get; set; }

        public string Expression { get; set; }

        public string ReportingDescriptionValue { get; set; }

        public string ReportingTrueResultValue { get; set; }

        public string ReportingFalseResultValue { get; set; }

        /// <summary>
        /// An element needs an expression.
        /// </summary>
        public IGPFLog Validate()
        {
            var log = new GPFLog();
            Validate(log);
            return log;
        }

        internal void Validate(GPFLog log)
        {
            if (string.IsNullOrEmpty(Expression))
            {
                log.AddEntry(GPFLogEntryType.gpfLogError, unchecked((int)0x80070057), "Validate", "A filter element has no expression.");
            }
        }

        internal XElement Write()
        {
            return new XElement("Element",
                new XAttribute("expression", Expression ?? string.Empty),
                new XAttribute("description", Description ?? string.Empty),
                new XAttribute("reportingDescription", ReportingDescriptionValue ?? string.Empty),
                new XAttribute("reportingTrue", ReportingTrueResultValue ?? string.Empty),
                new XAttribute("reportingFalse", ReportingFalseResultValue ?? string.Empty));
        }

        internal static GPFFilterElement Read(XElement element)
        {
            return new GPFFilterElement
            {
                Expression = (string)element.Attribute("expression"),
                Description = (string)element.Attribute("description"),
                ReportingDescriptionValue = (string)element.Attribute("reportingDescription"),
                ReportingTrueResultValue = (string)element.Attribute("reportingTrue"),
                ReportingFalseResultValue = (string)element.Attribute("reportingFalse")
            };
        }
    }
}
