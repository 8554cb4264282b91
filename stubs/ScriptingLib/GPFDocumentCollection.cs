// Stand-in for the policy engine's list of documents to merge (ScriptingLib).
using System.Collections;
using System.Collections.Generic;

namespace ScriptingLib
{
    public class GPFDocumentCollection : IGPFDocumentCollection
    {
        internal readonly List<GPFDocument> Items = new List<GPFDocument>();

        public int Count
        {
            get { return Items.Count; }
        }

        public void Append(IGPFDocument document)
        {
            Items.Add((GPFDocument)document);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToArray().GetEnumerator();
        }
    }
}
