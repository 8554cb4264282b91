/*
 * Exception that carries a required conflict reason, used both as the message and as the
 * ConflictReason property; both constructors refuse a null or empty reason.
 */
using System;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionConflictReasonException : Exception
    {
        public SubscriptionConflictReasonException(string conflictReason) : base(conflictReason)
        {
            // The base constructor has already run when this check throws, so a missing reason
            // surfaces as ArgumentOutOfRangeException rather than as this exception.
            if (string.IsNullOrEmpty(conflictReason))
                throw new ArgumentOutOfRangeException(@"conflictReason");

            ConflictReason = conflictReason;
        }

        public SubscriptionConflictReasonException(string conflictReason, Exception innerException) : base(conflictReason, innerException)
        {
            if (string.IsNullOrEmpty(conflictReason))
                throw new ArgumentOutOfRangeException(@"conflictReason");

            ConflictReason = conflictReason;
        }

        public string ConflictReason { get; private set; }
    }
}
