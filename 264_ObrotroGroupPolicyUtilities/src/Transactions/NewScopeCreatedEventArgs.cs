/*
 * Event arguments that carry a single item of type T, read through NewScopeItem.
 */
using System;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    internal class NewScopeCreatedEventArgs<T> : EventArgs
    {
        internal NewScopeCreatedEventArgs(T newScopeItem)
        {
            NewScopeItem = newScopeItem;
        }

        internal T NewScopeItem { get; private set; }
    }
}
