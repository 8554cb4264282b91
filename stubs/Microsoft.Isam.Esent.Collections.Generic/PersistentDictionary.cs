// Stand-in: the persistent dictionary of Microsoft.Isam.Esent.Collections.Generic, with only the
// members that this project calls. Entries are kept in memory, ordered by key, and on disk in the
// folder given to the constructor: every change is appended to a journal file as it is made, and
// Flush (or Dispose) writes all entries to a snapshot file and empties the journal. Opening the
// folder again reads the snapshot and replays the journal. Keys and values are stored with the
// binary formatter, so value types must be [Serializable].
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Microsoft.Isam.Esent.Collections.Generic
{
    public class PersistentDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IDisposable
        where TKey : IComparable<TKey>
    {
        private const string SnapshotFileName = "entries.dat";
        private const string JournalFileName = "entries.log";

        private readonly object sync = new object();
        private readonly SortedDictionary<TKey, TValue> entries = new SortedDictionary<TKey, TValue>();
        private readonly BinaryFormatter formatter = new BinaryFormatter();
        private readonly string snapshotPath;
        private readonly string journalPath;
        private FileStream journal;

        public PersistentDictionary(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException("directory");
            }

            Directory.CreateDirectory(directory);
            snapshotPath = Path.Combine(directory, SnapshotFileName);
            journalPath = Path.Combine(directory, JournalFileName);

            Load();
            journal = new FileStream(journalPath, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (sync)
                {
                    return entries[key];
                }
            }

            set
            {
                lock (sync)
                {
                    Append(key, value);
                    entries[key] = value;
                }
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                lock (sync)
                {
                    return new List<TKey>(entries.Keys);
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (sync)
            {
                if (entries.ContainsKey(key))
                {
                    throw new ArgumentException("An entry with the same key already exists.", "key");
                }

                Append(key, value);
                entries.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (sync)
            {
                return entries.ContainsKey(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (sync)
            {
                return entries.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Writes every entry to the snapshot file and empties the journal.
        /// </summary>
        public void Flush()
        {
            lock (sync)
            {
                ThrowIfDisposed();
                var temporaryPath = snapshotPath + ".tmp";
                using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
                {
                    formatter.Serialize(stream, new List<KeyValuePair<TKey, TValue>>(entries));
                }

                if (File.Exists(snapshotPath))
                {
                    File.Delete(snapshotPath);
                }

                File.Move(temporaryPath, snapshotPath);
                journal.SetLength(0);
                journal.Flush(true);
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            lock (sync)
            {
                // A copy, so callers may enumerate while other threads change the dictionary.
                return new List<KeyValuePair<TKey, TValue>>(entries).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (journal == null)
                {
                    return;
                }

                Flush();
                journal.Dispose();
                journal = null;
            }
        }

        private void Append(TKey key, TValue value)
        {
            ThrowIfDisposed();
            formatter.Serialize(journal, new KeyValuePair<TKey, TValue>(key, value));
            journal.Flush(true);
        }

        private void Load()
        {
            if (File.Exists(snapshotPath))
            {
                using (var stream = File.OpenRead(snapshotPath))
                {
                    foreach (var entry in (List<KeyValuePair<TKey, TValue>>)formatter.Deserialize(stream))
                    {
                        entries[entry.Key] = entry.Value;
                    }
                }
            }

            if (!File.Exists(journalPath))
            {
                return;
            }

            using (var stream = File.OpenRead(journalPath))
            {
                while (stream.Position < stream.Length)
                {
                    KeyValuePair<TKey, TValue> entry;
                    try
                    {
                        entry = (KeyValuePair<TKey, TValue>)formatter.Deserialize(stream);
                    }
                    catch (SerializationException)
                    {
                        // A record cut short when the process ended mid-write: the rest is lost.
                        break;
                    }

                    entries[entry.Key] = entry.Value;
                }
            }
        }

        private void ThrowIfDisposed()
        {
            if (journal == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
    }
}
