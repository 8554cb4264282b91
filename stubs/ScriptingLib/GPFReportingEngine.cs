// Stand-in for the scripting library's reporting engine (ScriptingLib): a plain report of a
// document, as HTML (report type 1: one table per group, a row per setting parameter) or as GPMC
// XML (report type 2: a TopGroup of level 2 Groups, each with a table of its settings).
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFReportingEngine : IGPFReportingEngine
    {
        public IGPFReport GenerateRsopReport(uint reportType, IGPFDocument document)
        {
            var groups = GPFDocument.AllGroups((GPFGroupCollection)document.Groups).ToArray();
            if (reportType == 2)
            {
                var xml = new XElement("TopGroup", new XAttribute("name", "#(Model: ReportHeader)"),
                    groups.Select(g => new XElement("Group", new XAttribute("level", 2), new XAttribute("name", g.Name),
                        new XElement("SettingsInHtmlFormat", Table("GPMCTable", g)))));
                return new GPFReport(xml.ToString());
            }

            var html = new XElement("html", new XElement("head"),
                new XElement("body", new XElement("div", new XElement("div", new XElement("div",
                    groups.Select(g => new XElement("div", new XElement("h2", g.Name), Table("table", g))))))));
            return new GPFReport(html.ToString());
        }

        private static XElement Table(string name, GPFGroup owner)
        {
            return new XElement(name,
                new XElement("th", "Setting"), new XElement("th", "Parameter"), new XElement("th", "Value"),
                from GPFSetting setting in owner.Settings
                from GPFInput input in setting.Inputs
                from GPFParameter parameter in input.Parameters
                select new XElement("tr",
                    new XElement("td", setting.Type.Namespace + "." + setting.Type.Name),
                    new XElement("td", parameter.Name),
                    new XElement("td", parameter.Expression ?? System.Convert.ToString(parameter.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }
}
