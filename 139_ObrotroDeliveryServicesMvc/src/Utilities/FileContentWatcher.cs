using System;
using System.IO;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// Periodically looks at a file and checks for changes. If any detected it will reload the file as a byte[]
    /// and regenerate the value using the supplied value generator.
    /// </summary>
    /// <typeparam name="T">The type of value returned by value generator after reading a file</typeparam>
    public class FileContentWatcher<T> where T : class
    {
        private readonly FileWatcher<T> fileWatcher;

        /// <summary>
        /// Initialises a new instance of FileContentWatcher.
        /// 
        /// This class watches the last updated time of a file and caches the file's content each time it is modified. The content is processed by a
        /// <see cref="T:System.Func"/>. 
        /// </summary>
        /// <exception cref="ArgumentNullException">See FileWatcher constructor</exception>
        /// <exception cref="ArgumentException">See FileWatcher constructor</exception>
        /// <exception cref="ArgumentOutOfRangeException">See FileWatcher constructor</exception>
        /// <param name="path">The path to the file to read and return as an instance of T</param>
        /// <param name="valueGenerator">A generator to convert file content to an instance of T</param>
        /// <param name="updatePeriod">The amount of time to cache the watched item</param>
        public FileContentWatcher(string path, Func<byte[], T> valueGenerator, TimeSpan updatePeriod)
        {
            if (valueGenerator == null) {
                throw new ArgumentNullException("valueGenerator");
            }

            // The byte reader is wrapped into a path-based generator so the shared FileWatcher
            // timing logic is reused.
            Func<string, T> byteArrayProcessor = (filePath) => valueGenerator.Invoke(GetFileContent(filePath));

            fileWatcher = new FileWatcher<T>(path, byteArrayProcessor, updatePeriod);
        }


        /// <summary>
        /// The value of to re-generate when the file is changed
        /// </summary>
        public T Value { get { return fileWatcher.Value; } }

        private static byte[] GetFileContent(string path)
        {
            // A file removed between the watcher's existence check and this read gives null bytes
            // to the generator.
            if (!File.Exists(path)) {
                return null;
            }

            try {
                return File.ReadAllBytes(path);
            }
            catch (IOException ex) {
                // Read failures are traced and give null bytes, so the value generator must cope
                // with a null array.
                TraceHelper.Tracer.WriteInformation("Error reading watched file content at '{0}': {1}", path, ex);
                return null;
            }
        }
    }
}
