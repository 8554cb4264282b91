/*
 * Carries the feature assembly files that could not be deleted because this process has them
 * loaded. The file list is kept in the base exception's Data dictionary under one key, so the
 * Files getter and setter share that single slot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Feature assemblies that are loaded in this process cannot be deleted.
    /// </summary>
    [Serializable]
    public class CannotDeleteLoadedAssemblyException : Exception
    {
        private const string FilesKey = "Files";

        /// <summary>
        /// The loaded assembly files.
        /// </summary>
        public IList<string> Files
        {
            // The as-cast yields null when no list has been set or the stored value is not an
            // IList<string>.
            get { return Data[FilesKey] as IList<string>; }
            set { Data[FilesKey] = value; }
        }

        protected CannotDeleteLoadedAssemblyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public CannotDeleteLoadedAssemblyException() { }

        public CannotDeleteLoadedAssemblyException(string message) : base(message) { }

        public CannotDeleteLoadedAssemblyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
