using System;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    ///<summary>
    /// Exceptions associated with workflow execution, provides strongly-typed exceptions used to determine success/failure. 
    ///</summary>
    [Serializable]
    public class WorkflowException : Exception
    {
        #region Constructors
        /// <summary>
        /// Workflow Execution exception basic constructor
        /// </summary>
        /// <param name="message">a user message for the exception</param>
        public WorkflowException(string message)
            :base(message)
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor with inner exception 
        /// </summary>
        /// <param name="message">a user message for the exception</param>
        /// <param name="innerException">the inner exception that caused this exception to occur</param>
        public WorkflowException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor with inner exception 
        /// </summary>
        /// <param name="innerException">the inner exception that caused this exception to occur</param>
        public WorkflowException(Exception innerException)
            : base(String.Empty, innerException)
        {
        }

        /// <summary>
        /// Workflow Execution exception default constructor
        /// </summary>
        public WorkflowException()
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor
        /// </summary>
        /// <param name="info">serialization info used to create the object</param>
        /// <param name="context">serialization context used to create the object</param>
        protected WorkflowException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
           :base(info, context)
        {
        }
        #endregion
    }
}
