/*
 * Exception about a property bag entry, recording the property name in the exception's Data
 * dictionary under PropertyName.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class PropertyBagException : Exception
    {
        private const string PROPERTY_KEY = "PropertyName";

        #region Properties
        public string PropertyName
        {
            // The as cast yields null when the name was never set, so callers must allow for a
            // missing value.
            get { return Data[PROPERTY_KEY] as string; }
            set { Data[PROPERTY_KEY] = value; }
        }
        #endregion Properties

        /// <summary>
        /// Used when the exception is deserialized.
        /// </summary>
        protected PropertyBagException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #region constructors
        public PropertyBagException() { }

        public PropertyBagException(string message) : base(message) { }

        public PropertyBagException(string message, Exception innerException) : base(message, innerException) { }
        #endregion constructors
    }
}
