/*
 * Writes trace lines prefixed with the current transaction's sequence number and, optionally, an
 * object's full type name and hash code, e.g. "Tx(3) O(Some.Type:1234) message".
 */
using System.Diagnostics;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    public static class TraceHelper
    {
        public static void
            PrependCurrentTransaction(string message)
        {
            Trace.WriteLine("Tx(" + Transaction.Current.Sequence + ") " + message);
        }

        public static void 
            PrependCurrentTransactionAndObject(object o, string message)
        {
            Trace.WriteLine("Tx(" + Transaction.Current.Sequence + ") O(" +
                o.GetType().FullName + ":" + o.GetHashCode() + ") " + message);
        }
    }
}
