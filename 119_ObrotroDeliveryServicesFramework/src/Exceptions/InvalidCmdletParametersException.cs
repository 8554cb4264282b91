/*
 * Exception for cmdlet parameters that are not valid, keeping the offending parameter names as a
 * string array in Data under ParametersKey.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class InvalidCmdletParametersException : Exception
    {
        private const string PARAMS_NAME_KEY = "ParametersKey";
        public string[] Parameters
        {
            // Returns null when no array was stored.
            get { return Data[PARAMS_NAME_KEY] as string[]; }
            set { Data[PARAMS_NAME_KEY] = value; }
        }

        /// <summary>
        /// Copies the parameters into a new array, so later changes to the caller's sequence do not
        /// change the exception. A null sequence makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public InvalidCmdletParametersException(string localisedmessage, IEnumerable<string> parameters)
            : base(localisedmessage)
        {
            this.Parameters = new List<string>(parameters).ToArray();
        }

        #region constructors
        public InvalidCmdletParametersException() { }
        public InvalidCmdletParametersException(string message) : base(message) { }
        public InvalidCmdletParametersException(string message, Exception innerException) : base(message, innerException) { }

        protected InvalidCmdletParametersException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #endregion constructors
    }
}
