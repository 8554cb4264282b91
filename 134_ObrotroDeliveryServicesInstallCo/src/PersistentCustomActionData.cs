/*
 * Keeps an ordered list of string key/value items and mirrors it to an XML file, so data written
 * by one installer action can be read by another. When built with a path, the store loads any
 * existing file, and most members that change the list then rewrite the whole file through
 * SaveBackingStore. Clear deletes the file instead. When built without a path, as XmlSerializer
 * does while reading the file back, saving does nothing. String-keyed access finds the first item
 * with an equal key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.InstallControllerCustomAction
{
    public class PersistentCustomActionData : IList<PersistentCustomActionDataItem>
    {
        private List<PersistentCustomActionDataItem> PersistentData { get; set; }

        /// <summary>
        /// Null when the parameterless constructor is used, which makes SaveBackingStore do
        /// nothing.
        /// </summary>
        private readonly string customActionDataLocation;

        /// <summary>
        /// XmlSerializer needs this constructor to rebuild the collection inside LoadBackingStore.
        /// </summary>
        public PersistentCustomActionData()
        {
            PersistentData = new List<PersistentCustomActionDataItem>();
        }

        public PersistentCustomActionData(string cachePath) : this()
        {
            customActionDataLocation = cachePath;
            LoadBackingStore(cachePath);
        }

        #region IList<PersistentCustomActionDataItem> members

        public IEnumerator<PersistentCustomActionDataItem> GetEnumerator()
        {
            return PersistentData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return PersistentData.GetEnumerator();
        }

        public void Add(PersistentCustomActionDataItem item)
        {
            // Keys are compared with string.Equals, which is ordinal and case-sensitive. An
            // existing key keeps its position and takes the new value.
            PersistentCustomActionDataItem original = PersistentData.FirstOrDefault(cda => cda.Key.Equals(item.Key));

            if(original != null)
            {
                // replace instead
                original.Value = item.Value;
            }
            else
            {
                PersistentData.Add(item);
            }
            
            // During deserialisation, XmlSerializer fills the collection through this Add on an
            // instance that has no path, so this save writes nothing there.
            SaveBackingStore();
        }

        public void Add(string key, string value)
        {
            // Appends without looking for an existing key; key lookups then see whichever matching
            // item comes first.
            PersistentData.Add(new PersistentCustomActionDataItem(key, value));

            SaveBackingStore();
        }

        public void Clear()
        {
            PersistentData.Clear();

            // Clear removes the file rather than saving an empty list. A missing file is skipped,
            // and a null path makes File.Exists return false.
            if(File.Exists(customActionDataLocation))
            {
                File.Delete(customActionDataLocation);
            }
        }

        public bool Contains(PersistentCustomActionDataItem item)
        {
            return PersistentData.Contains(item);
        }

        public void CopyTo(PersistentCustomActionDataItem[] array, int arrayIndex)
        {
            PersistentData.CopyTo(array, arrayIndex);
            SaveBackingStore();
        }

        public bool Remove(PersistentCustomActionDataItem item)
        {
            bool result = PersistentData.Remove(item);

            SaveBackingStore();

            return result;
        }

        public int Count
        {
            get { return PersistentData.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(PersistentCustomActionDataItem item)
        {
            return PersistentData.IndexOf(item);
        }

        public void Insert(int index, PersistentCustomActionDataItem item)
        {
            // Insert and RemoveAt change only the list; the file is updated the next time a saving
            // member runs.
            PersistentData.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            PersistentData.RemoveAt(index);
        }

        public PersistentCustomActionDataItem this[int index]
        {
            get { return PersistentData[index]; }
            set
            {
                PersistentData[index] = value;
                SaveBackingStore();
            }
        }

        [XmlIgnore]
        public string this[string key]
        {
            get { return GetDataValue(key); }
            set
            {
                // Setting an existing key replaces its value in place, and a new key is appended;
                // the file is rewritten either way.
                PersistentCustomActionDataItem cda = PersistentData.FirstOrDefault(c => c.Key.Equals(key));

                if (cda != null)
                {
                    cda.Value = value;
                }
                else
                {
                    var item = new PersistentCustomActionDataItem(key, value);

                    PersistentData.Add(item);
                }

                SaveBackingStore();
            }
        }

        #endregion

        #region Private Methods

        private string GetDataValue(string key)
        {
            PersistentCustomActionDataItem cda = PersistentData.FirstOrDefault(c => c.Key.Equals(key));

            if (cda != null)
            {
                return cda.Value;
            }

            // A missing key gives an empty string rather than null, so callers can test with
            // IsNullOrEmpty.
            return string.Empty;
        }

        private void SaveBackingStore()
        {
            if (!string.IsNullOrEmpty(customActionDataLocation))
            {
                FileInfo fi = new FileInfo(customActionDataLocation);
                // The folder is created on first save, so the file can be written before anything
                // else has made the directory.
                if (fi.Directory != null && !fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }

                // Because the type is a collection, the serializer writes one element for each
                // item it gets from the enumerator.
                XmlSerializer writer = new XmlSerializer(typeof(PersistentCustomActionData));
                StringWriter stringWriter = new StringWriter();
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty prefix and namespace pair stops the default xsi and xsd declarations
                // from being written on the root element.
                ns.Add(string.Empty, string.Empty);
                writer.Serialize(stringWriter, this, ns);

                // Overwrites the whole file with the current list each time.
                File.WriteAllText(customActionDataLocation, stringWriter.ToString());
            }
        }

        private void LoadBackingStore(string cachePath)
        {
            // Don't throw if that file doesn't exist.
            if (File.Exists(cachePath))
            {
                string stringData = File.ReadAllText(cachePath);
                XmlSerializer serialiser = new XmlSerializer(typeof(PersistentCustomActionData));
                StringReader sr = new StringReader(stringData);
                // DTD processing is prohibited and the resolver is null, so no external content is
                // fetched while reading.
                XmlReader safeReader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                var backup = (PersistentCustomActionData)serialiser.Deserialize(safeReader);

                foreach (var item in backup)
                {
                    // Items go straight into the list rather than through Add, so loading doesn't
                    // rewrite the file it has just read.
                    PersistentData.Add(item);
                }
            }
        }

        #endregion
    }    
}
