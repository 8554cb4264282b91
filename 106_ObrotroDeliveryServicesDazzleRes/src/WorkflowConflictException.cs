using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    ///<summary>
    /// Exceptions associated with workflow execution, provides strongly-typed exceptions used to determine success/failure. 
    ///</summary>
    [Serializable]
    public class WorkflowConflictException : WorkflowException
    {
        #region Properties
        /// <summary>
        /// The reason for the conflict. 
        /// </summary>
        public string Reason { get; set; } 
        
        /// <summary>
        /// Any user specific properties that need to be retained
        /// </summary>
        public ImmutableStringProperties Properties { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Workflow Execution exception basic constructor
        /// </summary>
        /// <param name="message">a user message for the exception</param>
        public WorkflowConflictException(string message)
            :base(message)
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor with inner exception 
        /// </summary>
        /// <param name="message">a user message for the exception</param>
        /// <param name="innerException">the inner exception that caused this exception to occur</param>
        public WorkflowConflictException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor with inner exception 
        /// </summary>
        /// <param name="innerException">the inner exception that caused this exception to occur</param>
        public WorkflowConflictException(Exception innerException)
            : base(String.Empty, innerException)
        {
        }

        /// <summary>
        /// Workflow Execution exception default constructor
        /// </summary>
        public WorkflowConflictException()
        {
        }

        /// <summary>
        /// Workflow Execution exception constructor
        /// </summary>
        /// <param name="info">serialization info used to create the object</param>
        /// <param name="context">serialization context used to create the object</param>
        protected WorkflowConflictException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
           :base(info, context)
        {
        }
        #endregion
    }
}
