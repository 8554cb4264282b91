/*
 * Lets callers hand access conditions to a transaction through a write-only property.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public interface AccessConditionTransaction
    {
        AccessConditions AccessConditions { set; }
    }
}
