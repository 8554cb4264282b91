// Stand-in for the scripting library's root object (ScriptingLib): it loads schemas from streams,
// knows their types, and creates documents, policy engines and reporting engines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFClass : IGPF
    {
        private readonly GPFLog _log = new GPFLog();
        private readonly Dictionary<string, GPFObjectType> _types = new Dictionary<string, GPFObjectType>(StringComparer.OrdinalIgnoreCase);

        public string Company { get; set; }

        public string Product { get; set; }

        public string Namespace { get; set; }

        public string GPClientExtensionId { get; set; }

        public string GPEditExtensionId { get; set; }

        public IGPFComponentFactory ComponentFactory { get; set; }

        public IGPFLog Log
        {
            get { return _log; }
        }

        public IGPFConstants Constants
        {
            get { return new GPFConstants(); }
        }

        public IEnumerable LoadSchemas(IStream[] schemaStreams)
        {
            var schemas = new List<IGPFSchema>();
            foreach (var stream in schemaStreams)
            {
                GPFSchema schema;
                try
                {
                    schema = GPFSchema.Read(XDocument.Parse(GPFStreams.ReadText(stream)).Root);
                }
                catch (Exception ex)
                {
                    _log.AddEntry(GPFLogEntryType.gpfLogError, ex.HResult, "LoadSchemas", ex.Message);
                    throw;
                }

                foreach (var type in schema.AdministratorSettingTypes.Cast<GPFObjectType>().Concat(schema.AttributeTypes.Cast<GPFObjectType>()))
                {
                    _types[type.Namespace + "." + type.Name] = type;
                }

                schemas.Add(schema);
            }

            return schemas;
        }

        public IGPFDocument CreateDocument(GPFDocumentTarget target)
        {
            return new GPFDocument(target, LookupType);
        }

        public IGPFDocument CreateRsopDocument()
        {
            return new GPFDocument(GPFDocumentTarget.GPFTarget_RESULTANT, LookupType);
        }

        public IGPFPolicyEngine CreatePolicyEngine()
        {
            return new GPFPolicyEngine(CreateRsopDocument());
        }

        public IGPFReportingEngine CreateReportingEngine()
        {
            return new GPFReportingEngine();
        }

        /// <summary>
        /// The schema type of a full name. A name that no loaded schema declares gets a type of its
        /// own with no inputs, so that the settings of types that are not installed still load.
        /// </summary>
        private GPFObjectType LookupType(string fullName)
        {
            GPFObjectType type;
            if (!_types.TryGetValue(fullName ?? string.Empty, out type))
            {
                var name = fullName ?? string.Empty;
                var dot = name.LastIndexOf('.');
                type = new GPFObjectType(dot < 0 ? string.Empty : name.Substring(0, dot), name.Substring(dot + 1));
            }

            return type;
        }
    }
}
