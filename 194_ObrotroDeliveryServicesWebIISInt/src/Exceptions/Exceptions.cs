/*
 * Defines three serializable exceptions for IIS provisioning failures: a pool that already exists,
 * a pool that cannot be found, and an IIS version that does not meet a requirement. The two pool
 * exceptions build their message from a resource format string filled with the pool name and also
 * keep that name in AppPoolName. The version exception stores the version number and takes its
 * message from the caller. Each one has a protected constructor that takes SerializationInfo and
 * StreamingContext, for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions
{
    [Serializable]
    public class AppPoolAlreadyExistsException : Exception
    {
        #region Properties

        /// <summary>
        ///     Get and Set the Name of the AppPool.
        /// </summary>
        public string AppPoolName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used during deserialization; it restores only the state that the base Exception carries.
        /// </summary>
        protected AppPoolAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public AppPoolAlreadyExistsException(string appPoolName)
            : base(String.Format(Resources.AppPoolAlreadyExistsFormat, appPoolName))
        {
            AppPoolName = appPoolName;
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException while the message still names the pool.
        /// </summary>
        public AppPoolAlreadyExistsException(string appPoolName, Exception innerException)
            : base(String.Format(Resources.AppPoolAlreadyExistsFormat, appPoolName), innerException)
        {
            AppPoolName = appPoolName;
        }

        #endregion
    }

    [Serializable]
    public class AppPoolNotFoundException : Exception
    {
        #region Properties

        /// <summary>
        ///     Get and Set the Name of the AppPool.
        /// </summary>
        public string AppPoolName { get; set; }

        #endregion

        #region Constructors

        protected AppPoolNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public AppPoolNotFoundException(string appPoolName)
            : base(String.Format(Resources.AppPoolNotFoundFormat, appPoolName))
        {
            AppPoolName = appPoolName;
        }

        public AppPoolNotFoundException(string appPoolName, Exception innerException)
            : base(String.Format(Resources.AppPoolNotFoundFormat, appPoolName), innerException)
        {
            AppPoolName = appPoolName;
        }

        #endregion
    }

    [Serializable]
    public class RequiredIISVersionNotFoundException : Exception
    {
        #region Constructors

        protected RequiredIISVersionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Calls the parameterless base constructor, so Message is the framework's default text and
        /// not one that names the version.
        /// </summary>
        public RequiredIISVersionNotFoundException(int version)
        {
            Version = version;
        }

        public RequiredIISVersionNotFoundException(int version, string message) : base(message)
        {
            Version = version;
        }

        public RequiredIISVersionNotFoundException(int version, string message, Exception innerException)
            : base(message, innerException)
        {
            Version = version;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Get and Set the Version of IIS.
        /// </summary>
        public Int32 Version { get; set; }

        #endregion
    }
}
