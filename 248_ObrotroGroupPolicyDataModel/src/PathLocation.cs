/*
 * Keeps a GPO document at a filesystem path and guards saves against outside edits: after each
 * Load or Save it records the document's file path and last write time, and Save refuses to run
 * when the file has been written since.
 */
using System;
using System.Data;
using System.IO;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Utilities;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel
{
    public class PathLocation : GpoLocation
    {
        private readonly String _path;
        private readonly GpoType _type;
        private string _documentPath;
        private DateTime _timestamp;

        public PathLocation(GpoType type, string path)
        {
            _type = type;
            _path = path;
        }

        internal override GpoType GpoType
        {
            get { return _type; }
        }

        internal override object Location
        {
            get { return _path; }
        }

        internal override void Load(IGPFDocument doc)
        {
            base.Load(doc);
            SaveDocumentInfo(doc);
        }

        internal override void Save(IGPFDocument doc)
        {
            if (RereadNeeded())
            {
                // For example, if Load recorded time T and another writer touched the file at T
                // plus five seconds, this throws before anything is written.
                throw new DBConcurrencyException(Strings.Raw.ErrorPolicyChanged);
            }
            base.Save(doc);
            SaveDocumentInfo(doc);
        }

        internal override bool RereadNeeded()
        {
            // False before any document info is recorded or when the file no longer exists.
            return _documentPath != null && File.Exists(_documentPath) && File.GetLastWriteTime(_documentPath) > _timestamp;
        }

        internal void SaveDocumentInfo(IGPFDocument doc)
        {
            using (var disposer = new ComDisposer())
            {
                var documentInformation = disposer.Add(doc.DocumentInformation);
                _documentPath = documentInformation.FilePath;
                if (!string.IsNullOrEmpty(_documentPath))
                {
                    _timestamp = File.GetLastWriteTime(_documentPath);
                }
            }
        }
    }
}
