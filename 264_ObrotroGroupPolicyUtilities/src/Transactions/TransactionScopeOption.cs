using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// This mimics the Microsoft TransactionScopeOption enumeration.
    /// </summary>
    public enum TransactionScopeOption
    {
        /// <summary>
        /// Create a new Transaction.
        /// </summary>
        CreateNew = 0,
        /// <summary>
        /// If a Transaction is available, use it, otherwise create a new Transaction.
        /// </summary>
        CreateNewOrJoinExisting = 1,
        /// <summary>
        /// This represents a Transaction that links to the Microsoft .Net Transaction.
        /// </summary>
        LinkedToMicrosoftTransaction = 2
    }
}
