/*
 * Rewrites Group Policy reports (GPO XML, RSoP XML and RSoP HTML) so placeholder tokens of the
 * form #(prefix: key) become readable text and filter and setting tables become easier to read.
 * Each public entry runs a fixed pipeline: regex replacements on the raw string, loading into an
 * XmlDocument, restructuring the tables, then TranslateTokens on the whole InnerXml and finally
 * FormatSettings. TranslateTokens fills a dictionary of the setting definitions it resolved, keyed
 * by display name, and FormatSettings uses it to find and reformat value cells. Steps that read
 * raw #(Filter:...) tokens (BreakUpFilters, CombineFilters) must therefore run before
 * TranslateTokens, and FormatSettings must run after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.Filters;
using Microsoft.Practices.Unity;
using Obrotro.GroupPolicy.DataModel.Resources;

namespace Obrotro.GroupPolicy.DataModel
{
	[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CGP")]
	[Guid("D7436408-EDCF-4505-88E8-D3932B6BC212")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class CGPReportTranslator : ICGPReportTranslator
    {
        /// <summary>
        /// Subgroup names are decoded only at the very end, so CombineSubgroups compares the group
        /// name attributes while they are still in their encoded ctxgroup_ form.
        /// </summary>
        public string TranslateGpoReport(string report)
        {
            Trace.WriteLine("TranslateGpoReport: " + report);

            // Filled by TranslateTokens and read by FormatSettings; a display name found twice
            // keeps the last definition resolved.
            var settingsFound = new Dictionary<string, SettingDefinition>();

            report = TranslateTopGroup(report);
            report = TranslatePrivateGpoGuids(report);

            XmlDocument document = new XmlDocument();
            document.LoadXml(report);

            BreakUpFilters(document);
            CombineSubgroups(document);

            // The translated text is written back as markup, which is why TranslateTokens
            // XML-escapes every replacement; otherwise a value containing < or & would make this
            // assignment fail to parse.
            document.InnerXml = TranslateTokens(document.InnerXml, settingsFound);

            FormatSettings(settingsFound, document);

            return ScrubSubgroups(document.InnerXml);
        }

        public string TranslateRsopReport(string report)
        {
            Trace.WriteLine("TranslateRsopReport: " + report);

            var settingsFound = new Dictionary<string, SettingDefinition>();

            report = TranslateTopGroup(report);
            // Unlike the GPO path, encoded subgroup names are decoded before parsing, because no
            // step here compares group names.
            report = ScrubSubgroups(report);
            report = TranslatePrivateGpoGuids(report);

            XmlDocument document = new XmlDocument();
            document.LoadXml(report);

            // The split must come first so that CombineFilters, using the same XPath, finds one
            // table per policy and writes one explanation per policy.
            CreateSeperateXmlTablesPerPolicy(document);
            CombineFilters(document, "//Group[@level='2' and @name='#(Obrotro.GroupPolicy.Schema: GroupFilters)']/SettingsInHtmlFormat/GPMCTable");

			document.InnerXml = TranslateTokens(document.InnerXml, settingsFound);

            FormatSettings(settingsFound, document);

            return document.InnerXml;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        static public string TranslateRsopHtmlReport(string report)
        {
            Trace.WriteLine("TranslateRsopHtmlReport: " + report);

            var settingsFound = new Dictionary<string, SettingDefinition>();

            report = ScrubSubgroups(report);
            report = TranslatePrivateGpoGuids(report);

            XmlDocument document = new XmlDocument();
            document.LoadXml(report);

            CreateSeperateHtmlTablesPerPolicy(document);
            CombineFilters(document, "/html/body/div/div/div/div/table");

			document.InnerXml = TranslateTokens(document.InnerXml, settingsFound);

            FormatSettings(settingsFound, document);

            // Deletes every script element that is a direct child of head; this needs an
            // /html/head element to exist.
            RemoveScript(document);
            
            // See http://support.microsoft.com/kb/926071
            // RSOP reports generated as HTML do not contain the http-equiv="Content-Type" tag
            // this results in improperly loaded pages.
            AddCharsetMetaTag(document);

            return document.InnerXml;
        }

        private static void AddCharsetMetaTag(XmlDocument doc)
        {
            // The meta element is prepended to the root html element itself, ahead of head;
            // without a root html element this node is null and the call throws.
            XmlNode head = doc.SelectSingleNode("/html");
            XmlElement meta = doc.CreateElement("meta");
            meta.SetAttribute("http-equiv", "Content-Type");
            meta.SetAttribute("content", "text/html; charset=utf-8");
            head.PrependChild(meta);
        }

        private static void RemoveScript(XmlDocument doc)
        {
            XmlNode head = doc.SelectSingleNode("/html/head");
            XmlNodeList scripts = head.SelectNodes("script");
            if (scripts != null)
            {
                foreach (XmlNode script in scripts)
                {
                    head.RemoveChild(script);
                }
            }
        }

        private static string TranslateTopGroup(string report)
        {
            // Within the matched opening tag only, the captured name text is replaced with
            // Strings.ReportHeader, so <TopGroup name="X"> becomes <TopGroup name="(ReportHeader
            // text)">.
            return _topGroupRegex.Replace(report, m => m.Groups[0].Value.Replace(m.Groups[1].Value, Strings.ReportHeader));
        }

        private static string TranslatePrivateGpoGuids(string report)
        {
            // A plain string replace made before parsing, so the fixed GUID is swapped for the
            // resource text wherever it occurs, in attributes and in element text alike.
            return report.Replace("{A2C211C1-EB51-4234-BFA3-CA8D171AD799}", Strings.XenAppFarmGpo);
        }

        /// <summary>
        /// Splits every cell that holds two or more adjacent filter tokens into one row per token,
        /// for example cell text Pre#(Filter:a)#(Filter:b) becomes two rows with Pre#(Filter:a) and
        /// Pre#(Filter:b).
        /// </summary>
        private static void BreakUpFilters(XmlDocument doc)
        {
            var tds = doc.SelectNodes("//td").Cast<XmlNode>();
            foreach (var td in tds)
            {
                Match match = _filterRegex.Match(td.InnerText);
                if (match.Success)
                {
                    XmlNode row = td.ParentNode;
                    XmlNode table = row.ParentNode;
                    // The original row is detached, and its td is then reused as a template: each
                    // pass sets the cell text and appends a deep clone, so the new rows go to the
                    // end of the table.
                    table.RemoveChild(row);
                    // Group 1's first capture is the text before the first token; group 2 has one
                    // capture per token.
                    var rows = match.Groups[2].Captures.Cast<Capture>().Select(c => match.Groups[1].Captures[0].Value + c.Value + match.Groups[3].Value);
                    foreach (var r in rows)
                    {
                        td.InnerText = r;
                        table.AppendChild(row.CloneNode(true));
                    }
                }
            }
        }

        /// <summary>
        /// Splits each filter table into one table per distinct first-cell text, sorted
        /// case-insensitively in the current culture; rows with first cells B, a, B give a table
        /// for a with one row and a table for B with two rows.
        /// </summary>
        private static void CreateSeperateXmlTablesPerPolicy(XmlDocument doc)
        {
            foreach (XmlNode table in doc.SelectNodes("//Group[@level='2' and @name='#(Obrotro.GroupPolicy.Schema: GroupFilters)']/SettingsInHtmlFormat/GPMCTable").Cast<XmlNode>())
            {
                // Holds the table's th header nodes, which are deep-cloned into every new table.
                var endOfTableHeaderIndex = table.SelectNodes("./th").Cast<XmlNode>().ToArray();
                var settingGroups = table.SelectNodes("./tr").Cast<XmlNode>().GroupBy(n => n.FirstChild.InnerText).OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase);
                foreach (var settingGroup in settingGroups)
                {
                    // A shallow clone copies the element and its attributes but no children, so
                    // only the headers and the rows of this group are added.
                    var tableCopy = table.CloneNode(false);
                    foreach (var th in endOfTableHeaderIndex)
                    {
                        tableCopy.AppendChild(th.CloneNode(true));
                    }
                    foreach (var setting in settingGroup)
                    {
                        // AppendChild moves a node that is already in the document, so each row
                        // leaves the original table, which is then removed once it is empty of
                        // rows.
                        tableCopy.AppendChild(setting);
                    }
                    table.ParentNode.AppendChild(tableCopy);
                }
                table.ParentNode.RemoveChild(table);
            }
        }

        /// <summary>
        /// Works like the XML variant but for the HTML layout: each new table gets a clone of the
        /// thead and an empty tbody copy that receives the moved rows, so every table needs both
        /// thead and tbody.
        /// </summary>
        private static void CreateSeperateHtmlTablesPerPolicy(XmlDocument doc)
        {
            foreach (XmlNode table in doc.SelectNodes("/html/body/div/div/div/div/table").Cast<XmlNode>())
            {
                var tableHeader = table.SelectSingleNode("./thead");
                var tableBody = table.SelectSingleNode("./tbody");
                var settingGroups = tableBody.SelectNodes("./tr").Cast<XmlNode>().GroupBy(n => n.FirstChild.InnerText).OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase);
                foreach (var settingGroup in settingGroups)
                {
                    var tableCopy = table.CloneNode(false);
                    tableCopy.AppendChild(tableHeader.CloneNode(true));
                    var tableBodyCopy = tableCopy.AppendChild(tableBody.CloneNode(false));
                    foreach (var setting in settingGroup)
                    {
                        tableBodyCopy.AppendChild(setting);
                    }
                    table.ParentNode.AppendChild(tableCopy);
                }
                table.ParentNode.RemoveChild(table);
            }
        }

        /// <summary>
        /// Replaces each table's result rows with one HTML explanation of whether the policy
        /// applied; a table whose results contain a filter-group-disabled token is removed
        /// entirely.
        /// </summary>
        private static void CombineFilters(XmlDocument doc, string tablePath)
        {
            foreach (var table in doc.SelectNodes(tablePath).Cast<XmlNode>())
            {
                var rows = table.SelectNodes(".//tr[td]").Cast<XmlNode>();
                var headers = table.SelectNodes(".//th").Cast<XmlNode>();
                var filterResults = ExtractFilterResults(rows);
                if (filterResults == null)
                {
                    table.ParentNode.RemoveChild(table);
                    continue;
                }

                var filterName = rows.First().ChildNodes[0].InnerText;
                bool applied;
                var filterExplanation = CreateFilterExplanation(filterResults, out applied);

                var firstRow = rows.First();
                // Set through InnerXml so that the p, ul and li markup from AppendList becomes
                // real elements.
                firstRow.ChildNodes[0].InnerXml = filterExplanation;
                firstRow.RemoveChild(firstRow.ChildNodes[1]);
                foreach (var row in rows.Skip(1))
                {
                    row.ParentNode.RemoveChild(row);
                }

                var firstHeader = headers.First();
                firstHeader.InnerText = applied ? Strings.FilterResultPolicyApplied(filterName)
                                                : Strings.FilterResultPolicyNotApplied(filterName);
                foreach (var header in headers.Skip(1))
                {
                    header.ParentNode.RemoveChild(header);
                }
            }
        }

        /// <summary>
        /// Reads the second cell of every row and turns each token into a FilterResult through
        /// FilterStringTable; it returns null, not an empty list, when either disabled token
        /// appears.
        /// </summary>
        private static List<FilterResult> ExtractFilterResults(IEnumerable<XmlNode> rows)
        {
            var results = new List<FilterResult>();
            foreach (var cell in rows.Select(n => n.ChildNodes[1].InnerText))
            {
                for (var match = _tokenRegex.Match(cell); match.Success; match = match.NextMatch())
                {
                    switch (match.Value)
                    {
                        case "#(Model: DenyPrefix)":
                        case "#(Model: AllowPrefix)":
                        case "#(Obrotro.GroupPolicy.Schema: FilterResult)":
                            // Inside a switch within a for loop, continue moves to the next match,
                            // so these label tokens add no result.
                            continue;
                        case "#(Model: FilterGroupDisabledTrue)":
                        case "#(Model: FilterGroupDisabledFalse)":
                            return null;
                    }
                    results.Add(FilterStringTable.LookupResultToken(match.Value));
                }
            }
            return results;
        }

        /// <summary>
        /// Sorts results by Mode and Matched into the lists below, and applied is true only when no
        /// Allow-mode result matched and every FilterType with an unmatched Deny result also has a
        /// matched Deny result.
        /// </summary>
        private static string CreateFilterExplanation(IEnumerable<FilterResult> results, out bool applied)
        {
            // Example: with results Deny/TypeA matched and Deny/TypeA unmatched and no Allow
            // results, applied is true; the text lists the matched one under
            // FilterResultAllowedMatchedPolicyApplied and the unmatched one under
            // FilterResultAppliedAllowedNotMatched.
            var policyApplyingFilters = results.Where(r => r.Mode == Mode.Allow).ToArray();
            var exludingFilters = results.Where(r => r.Mode == Mode.Deny).ToArray();
            // Despite the name, this holds the Allow-mode results that matched; any entry here
            // makes applied false.
            var excludingFiltersMatched = policyApplyingFilters.Where(r => r.Matched).ToArray();
            var policyApplyingFiltersNotMatched = policyApplyingFilters.Where(r => !r.Matched).ToArray();
            // Deny-mode matched results grouped by FilterType; its keys decide which unmatched
            // Deny results are excused.
            var allowMatch = exludingFilters.Where(r => r.Matched).GroupBy(r => r.FilterType).ToDictionary(g => g.Key, g => g.Cast<FilterResult>());
            var excludingFiltersNotMatched = exludingFilters.Where(r => !r.Matched).GroupBy(r => r.FilterType).ToDictionary(g => g.Key, g => g.Cast<FilterResult>());
            // Unmatched Deny results whose FilterType also has a matched Deny result.
            var policyApplyingFiltersIgnoredDueToExclusion = excludingFiltersNotMatched.Where(p => allowMatch.Keys.Contains(p.Key)).SelectMany(p => p.Value).ToArray();
            applied = !excludingFiltersMatched.Any() && excludingFiltersNotMatched.All(g => allowMatch.Keys.Contains(g.Key));
            var expl = new StringBuilder();
            // Sections are appended in a fixed order, and the first two exclude each other, so a
            // matched Allow-mode result is reported in preference to the unexcused Deny list.
            if (excludingFiltersMatched.Any())
            {
                AppendList(expl, Strings.FilterResultDeniedMatched, excludingFiltersMatched.Select(r => r.Text));

            }
            else if (!applied && excludingFiltersNotMatched.Any())
            {
                // Lists only the unmatched Deny results whose FilterType has no matched Deny
                // result, which are the ones that made applied false.
                AppendList(expl, Strings.FilterResultNotAppliedAllowedNotMatchedPolicyDenied, excludingFiltersNotMatched.Where(p => !allowMatch.Keys.Contains(p.Key)).SelectMany(p => p.Value).Select(r => r.Text));
            }
            if (allowMatch.Any())
            {
                AppendList(expl, applied ? Strings.FilterResultAllowedMatchedPolicyApplied : Strings.FilterResultNotAppliedAllowedMatchedPolicyDenied, allowMatch.Values.SelectMany(g => g.Select(r => r.Text)));
            }
            if (policyApplyingFiltersIgnoredDueToExclusion.Any())
            {
                // When an Allow-mode result matched, every unmatched Deny result is listed, not
                // only those excused by type.
                AppendList(expl, applied ? Strings.FilterResultAppliedAllowedNotMatched : Strings.FilterResultNotAppliedAllowedNotMatchedPolicyDenied, (excludingFiltersMatched.Any() ? excludingFiltersNotMatched.Values.SelectMany(r => r) : policyApplyingFiltersIgnoredDueToExclusion).Select(r => r.Text));
            }
            if (policyApplyingFiltersNotMatched.Any())
            {
                AppendList(expl, Strings.FilterResultDeniedNotMatched, policyApplyingFiltersNotMatched.Select(r => r.Text));
            }
            return expl.ToString();
        }

        /// <summary>
        /// Appends a paragraph header and a bulleted list; the header is inserted as-is, while
        /// items are sorted case-insensitively and XML-escaped, and an empty item list still yields
        /// an empty ul.
        /// </summary>
        private static void AppendList(StringBuilder sb, string header, IEnumerable<string> items)
        {
            sb.Append("<p>");
            sb.Append(header);
            sb.Append("</p>");
            sb.Append("<ul>");
            foreach (var item in items.OrderBy(s => s, StringComparer.CurrentCultureIgnoreCase))
            {
                sb.Append("<li>");
                sb.Append(SecurityElement.Escape(item));
                sb.Append("</li>");
            }
            sb.Append("</ul>");
        }

        private static string ScrubSubgroups(string report)
        {
            // Each ctxgroup_NN_hex name is decoded by SelbeVelExtensions.DecodeName and
            // HTML-encoded so that it can sit inside the markup.
            return _subgroupRegex.Replace(report, m => HttpUtility.HtmlEncode(SelbeVelExtensions.DecodeName(m.Groups[1].Value)));
        }

		/// <summary>
		/// Group 1 is the prefix up to the colon, with no whitespace; group 2 is the key, ending at
		/// the first ) not preceded by a backslash; #(Model: AllowPrefix) gives Model and
		/// AllowPrefix.
		/// </summary>
		private static readonly Regex _tokenRegex = new Regex(@"#\((?<1>[^\s]+):\s*(?<2>.+?)(?<!\\)\)", RegexOptions.Compiled | RegexOptions.Singleline);

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string TranslateTokens(string report, IDictionary<string, SettingDefinition> settingsFound )
        {
            Func<Match, string> translator = m =>
                                                 {
                                                     var key = m.Groups[2].Value;
                                                     try
                                                     {
                                                         switch (m.Groups[1].Value)
                                                         {
                                                             case "Model":
                                                                 // A key with no matching property makes GetProperty
                                                                 // return null; the exception is caught below and the
                                                                 // key itself is used.
                                                                 return (string)typeof(Strings.Raw).GetProperty(key).GetValue(null, null);
                                                             case "Filter":
                                                                 return FilterStringTable.Lookup(m.Value);
                                                             case "Setting":
                                                                 var container = GpoModelContainer.GetContainer();
                                                                 // A trailing __suffix after the last double
                                                                 // underscore is dropped, but only when it is not at
                                                                 // position 0; A:B:C__2 becomes A:B:C, then A.B.C.
                                                                 var pivot = key.LastIndexOf("__", StringComparison.Ordinal);
                                                                 if (pivot > 0)
                                                                 {
                                                                     key = key.Remove(pivot);
                                                                 }
                                                                 var settingName = key.Replace(':', '.');

                                                                 var setting = container.Resolve<SettingDefinitions>().FirstOrDefault(t => t.GpfObjectType.FullInternalName() == settingName || t.GpfObjectType.FullExternalName() == settingName);
                                                                 // An unresolved setting shows just its last dotted
                                                                 // segment, so A.B.C yields C; with no dot,
                                                                 // LastIndexOf gives -1 and the whole name is kept.
                                                                 if (setting == null)
                                                                 {
                                                                     var filterTypeName = settingName.Substring(settingName.LastIndexOf('.') + 1);
                                                                     return filterTypeName;
                                                                 }
                                                                 else
                                                                 {
                                                                     // Recording the definition lets FormatSettings find
                                                                     // rows by this same display name after translation.
                                                                     settingsFound[setting.DisplayName] = setting;
                                                                     return setting.DisplayName;
                                                                 }
                                                             default:
                                                                 {
                                                                     container = GpoModelContainer.GetContainer();
                                                                     var assemblies = container.Resolve<ExtensionAssemblies>();
                                                                     // Compares the prefix with each extension assembly's
                                                                     // simple name; with no match the key is shown
                                                                     // unchanged.
                                                                     var assembly = assemblies.FirstOrDefault(a => new AssemblyName(a.FullName).Name == m.Groups[1].Value);
                                                                     if (assembly == null) return key;

                                                                     var resources = container.Resolve<IExtensionResources>();
                                                                     // Falls back to the key when the resource lookup
                                                                     // yields null.
                                                                     return ResourceMgrExtensions.GetString(resources[assembly], key) ?? key;
                                                                 }
                                                         }
                                                     }
                                                     catch (Exception t)
                                                     {
                                                         // Any failure in a lookup is only traced, so a bad
                                                         // token never stops the report, and the key is
                                                         // returned in its place.
                                                         Trace.WriteLine(t);
                                                     }

                                                     return key;
                                                 };
            // Escaping matters because the result is written back through InnerXml.
            return _tokenRegex.Replace(report, m => SecurityElement.Escape(translator(m)));
        }

        /// <summary>
        /// Merges each level-2 group named Parent/Child into the sibling level-2 group named
        /// Parent: the subgroup's i-th table pours its rows into the parent's i-th table, extra
        /// tables move under the parent's SettingsInHtmlFormat, and then the subgroup node is
        /// deleted.
        /// </summary>
        private static void CombineSubgroups(XmlDocument report)
        {
            var xGroups = report.SelectNodes("//Group[@level='2']").Cast<XmlNode>();
            // A subgroup needs a slash after at least one character and a parent of the exact name
            // before the first slash under the same parent node; otherwise it is left in place.
            var sGroups = from subGroup in xGroups.Select(node => new { name = node.Attributes["name"].Value, node })
                          let pivot = subGroup.name.IndexOf('/')
                          where (pivot > 0)
                          join groupNode in xGroups on subGroup.name.Remove(pivot) equals groupNode.Attributes["name"].Value
                          where subGroup.node.ParentNode == groupNode.ParentNode
                          select new
                                 {
                                     node = subGroup.node,
                                     parent = groupNode.SelectSingleNode("./SettingsInHtmlFormat"),
                                     parentTables = groupNode.SelectNodes(".//GPMCTable").Cast<XmlNode>()
                                 };
            var subGroups = sGroups.SelectMany(p => p.node.SelectNodes(".//GPMCTable").Cast<XmlNode>()
                            .Select((table, i) => new
                                   {
                                       parent = p.parent,
                                       table = table,
                                       parentTable = i < p.parentTables.Count() ? p.parentTables.ElementAt(i) : null
                                   }));

            foreach (var subGroup in subGroups)
            {
                if (subGroup.parentTable != null)
                {
                    // The children are copied to an array first, because each AppendChild moves a
                    // node out of the table being enumerated; every child node moves, headers
                    // included.
                    foreach (var row in subGroup.table.Cast<XmlNode>().ToArray())
                    {
                        subGroup.parentTable.AppendChild(row);
                    }
                }
                else
                {
                    subGroup.parent.AppendChild(subGroup.table);
                }
            }

            // Removal waits until all moves are done, so that no table is lost while its group
            // still feeds the merge.
            foreach (var subGroup in sGroups)
            {
                subGroup.node.ParentNode.RemoveChild(subGroup.node);
            }
        }

        /// <summary>
        /// Matches an opening TopGroup tag with any whitespace around name and =; group 1 is the
        /// quoted name, ending at the first closing quote.
        /// </summary>
        private static readonly Regex _topGroupRegex = new Regex(@"<\s*TopGroup\s+name\s*=\s*""(?<1>.+?)""\s*>", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// A Filter token runs to the first ) and keeps a backslash-escaped \) inside; {2,} means
        /// cells with a single token are left as they are.
        /// </summary>
        private static readonly Regex _filterRegex = new Regex(@"(?<1>.*?)(?<2>#\(Filter:(\\\)|[^)])+\)){2,}(?<3>.*?)", RegexOptions.Compiled);

        /// <summary>
        /// Reformats the value cell, the second child of any row that has a td whose text exactly
        /// equals a resolved setting's display name, using the setting type's public static
        /// FormatValue or, if there is none, its enum-keyed string tables.
        /// </summary>
        private static void FormatSettings(IDictionary<string, SettingDefinition> settings, XmlDocument doc)
        {
            foreach (var setting in settings)
            {
                var formatValueMethod = setting.Value.SettingType.GetMethod("FormatValue", BindingFlags.Public | BindingFlags.Static);
                var stringTables = setting.Value.StringTables.Where(p => p.Key.IsEnum).ToArray();
                // Settings with neither formatter leave their cells untouched.
                if (formatValueMethod == null && !stringTables.Any()) continue;

                var settingKey = setting.Key;
                var rows = doc.SelectNodes("//tr").Cast<XmlNode>().Where(r => r.SelectNodes("td").Cast<XmlNode>().Any(td => td.InnerText == settingKey));
                foreach (var cell in rows.Select(r => r.ChildNodes[1]))
                {
                    if (formatValueMethod != null)
                    {
                        // Only a non-empty string result replaces the cell; null or empty keeps
                        // the raw value.
                        if (formatValueMethod.Invoke(null, new object[] { cell.InnerText }) is string formatted && !string.IsNullOrEmpty(formatted))
                        {
                            cell.InnerText = formatted;
                        }
                    }
                    else if (stringTables.Any())
                    {
                        if (int.TryParse(cell.InnerText, out var asInt))
                        {
                            // Searches the enum types in order and takes the first value whose
                            // integer equals the cell, so a cell of 2 matches the first enum with
                            // a member equal to 2; that member's table then supplies the text.
                            var mapping = stringTables.SelectMany(enumType => Enum.GetValues(enumType.Key).Cast<object>(), (enumType, value) => new
                            {
                                stringTable = enumType.Value,
                                value
                            }).Where(a => (int)a.value == asInt).Select(a => new
                            {
                                a.value,
                                a.stringTable
                            }).FirstOrDefault();
                            // The text changes only when that table has an entry for the member;
                            // otherwise the number stays.
                            if (mapping != null && mapping.stringTable.Contains(mapping.value))
                            {
                                cell.InnerText = mapping.stringTable[mapping.value].ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches ctxgroup_, two decimal digits, an underscore, then a hex run captured as group 1
        /// for decoding.
        /// </summary>
        private static readonly Regex _subgroupRegex = new Regex(@"ctxgroup_[0-9]{2}_(?<1>[0-9a-fA-F]+)", RegexOptions.Compiled | RegexOptions.Singleline);
    }
}
