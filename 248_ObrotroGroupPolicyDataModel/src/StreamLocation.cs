/*
 * Keeps a GPO document in a caller's stream and uses three caller-supplied callbacks to track a
 * change id: Load and Save record an id, and RereadNeeded compares it with the current one.
 */
using System;
using System.IO;
using Obrotro.GroupPolicy.Utilities;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel
{
    public class StreamLocation : GpoLocation
    {
        private readonly Stream _stream;
        private long _changeId;

        public StreamLocation(Stream stream)
        {
            _stream = stream;
            // The default callbacks all return 0, so RereadNeeded stays false until they are
            // replaced.
            SaveDocumentFunction = () => 0;
            RefreshDocumentFunction = () => 0;
            CurrentChangeIdFunction = () => 0;
        }

        public Func<long> SaveDocumentFunction { get; set; }
        public Func<long> RefreshDocumentFunction { get; set; }
        public Func<long> CurrentChangeIdFunction { get; set; }

        internal override GpoType GpoType
        {
            get { return GpoType.Stream; }
        }

        internal override object Location
        {
            get
            {
                _stream.Seek(0, SeekOrigin.Begin);
                return new ComStream(_stream);
            }
        }

        internal override void Load(IGPFDocument doc)
        {
            _changeId = RefreshDocumentFunction();

            // An empty stream is not passed to the document, though the change id is still
            // recorded.
            if (_stream.Length != 0)
            {
                base.Load(doc);
            }
        }

        internal override void Save(IGPFDocument doc)
        {
            // Truncates first so a shorter document leaves no trailing bytes from the old one.
            _stream.SetLength(0);
            base.Save(doc);
            _changeId = SaveDocumentFunction();
        }

        internal override bool RereadNeeded()
        {
            return CurrentChangeIdFunction() > _changeId;
        }
    }
}
