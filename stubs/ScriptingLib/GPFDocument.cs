// Stand-in for the scripting library's policy document (ScriptingLib): metadata, filter
// attributes and the tree of groups with their filters and settings, kept in memory. Load and
// Save read and write it as XML in a file (the folder given plus the file name, or the path alone
// when the name is empty) or in a COM stream; the binary and XML format flags both give this XML
// form.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFDocument : IGPFDocument
    {
        private readonly Func<string, GPFObjectType> _types;
        private GPFGroupCollection _groups = new GPFGroupCollection();
        private GPFMetaDataCollection _metaData = new GPFMetaDataCollection();
        private GPFAttributeCollection _attributes = new GPFAttributeCollection();
        private string _filePath = string.Empty;

        internal GPFDocument(GPFDocumentTarget target, Func<string, GPFObjectType> types)
        {
            Target = target;
            _types = types;
        }

        public GPFDocumentTarget Target { get; private set; }

        public string Namespace { get; set; }

        public IGPFGroupCollection Groups
        {
            get { return _groups; }
        }

        public IGPFMetaDataCollection MetaData
        {
            get { return _metaData; }
        }

        public IGPFAttributeCollection Attributes
        {
            get { return _attributes; }
        }

        public IGPFDocumentInformation DocumentInformation
        {
            get { return new GPFDocumentInformation(_filePath); }
        }

        public IGPFGroup CreateGroup(string name)
        {
            var group = new GPFGroup(name, null);
            _groups.Insert(_groups.Count + 1, group);
            return group;
        }

        public IGPFMetaDataString CreateMetaDataString(string name, string text)
        {
            return _metaData.Create(name, text);
        }

        public IGPFAttribute CreateAttribute(string name, IGPFObjectType type)
        {
            var attribute = new GPFAttribute(name, (GPFObjectType)type);
            _attributes.Add(attribute);
            return attribute;
        }

        public IGPFLog Load(object location, string fileName, int flags)
        {
            var log = new GPFLog();
            var stream = location as IStream;
            XElement root;
            if (stream != null)
            {
                root = XDocument.Parse(GPFStreams.ReadText(stream)).Root;
                _filePath = string.Empty;
            }
            else
            {
                var path = FilePath(location, fileName);
                if (!File.Exists(path))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        throw new DirectoryNotFoundException("Could not find a part of the path '" + path + "'.");
                    }

                    throw new FileNotFoundException("Could not find file '" + path + "'.", path);
                }

                root = XDocument.Load(path).Root;
                _filePath = path;
            }

            Read(root);
            log.AddEntry(GPFLogEntryType.gpfLogInformation, 0, "Load", _filePath);
            return log;
        }

        public IGPFLog Save(object location, string fileName, int flags)
        {
            var log = new GPFLog();
            var text = new XDocument(Write()).ToString();
            var stream = location as IStream;
            if (stream != null)
            {
                GPFStreams.WriteText(stream, text);
                _filePath = string.Empty;
            }
            else
            {
                var path = FilePath(location, fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
                _filePath = path;
            }

            log.AddEntry(GPFLogEntryType.gpfLogInformation, 0, "Save", _filePath);
            return log;
        }

        /// <summary>
        /// Every filter element needs an expression and every setting a type.
        /// </summary>
        public IGPFLog Validate()
        {
            var log = new GPFLog();
            foreach (var group in AllGroups(_groups))
            {
                if (group.FilterObject != null)
                {
                    foreach (var element in group.FilterObject.Elements)
                    {
                        element.Validate(log);
                    }
                }

                foreach (GPFSetting setting in group.Settings)
                {
                    if (string.IsNullOrEmpty(setting.Type.Name))
                    {
                        log.AddEntry(GPFLogEntryType.gpfLogError, unchecked((int)0x80070057), "Validate", "Setting " + setting.Name + " has no type.");
                    }
                }
            }

            return log;
        }

        internal static System.Collections.Generic.IEnumerable<GPFGroup> AllGroups(GPFGroupCollection groups)
        {
            return groups.Items.SelectMany(g => new[] { g }.Concat(AllGroups(g.SubGroups)));
        }

        internal GPFObjectType LookupType(string fullName)
        {
            return _types(fullName);
        }

        internal XElement Write()
        {
            return new XElement("PolicyDocument",
                new XAttribute("target", Target.ToString()),
                Namespace == null ? null : new XAttribute("namespace", Namespace),
                _metaData.Write(),
                _attributes.Items.Select(a => a.Write()),
                _groups.Items.Select(g => g.Write()));
        }

        internal void Read(XElement root)
        {
            Namespace = (string)root.Attribute("namespace");
            _metaData = new GPFMetaDataCollection();
            _metaData.Read(root);

            _attributes = new GPFAttributeCollection();
            foreach (var a in root.Elements("Attribute"))
            {
                _attributes.Add(GPFAttribute.Read(this, a));
            }

            _groups = new GPFGroupCollection();
            foreach (var g in root.Elements("Group"))
            {
                _groups.Insert(_groups.Count + 1, GPFGroup.Read(this, g, null));
            }
        }

        private static string FilePath(object location, string fileName)
        {
            var folder = location as string;
            if (folder == null)
            {
                throw new ArgumentException("The location is neither a path nor a stream.", "location");
            }

            return Path.GetFullPath(string.IsNullOrEmpty(fileName) ? folder : Path.Combine(folder, fileName));
        }
    }
}
