/*
 * Abstract NFuse transaction base that adds a settable AccessConditions property to satisfy
 * AccessConditionTransaction. Construction goes straight to NFuseProtocolTransaction.
 */
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    /// <remarks>
    /// Base class for all NFuse Transactions that process access conditions
    /// </remarks>
    /// 
    public abstract class NFuseAccessConditionTransaction : NFuseProtocolTransaction, AccessConditionTransaction
    {
        protected NFuseAccessConditionTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService)
        {
        }

        /// <summary>
        /// Callers set the conditions; only subclasses can read them back.
        /// </summary>
        public AccessConditions AccessConditions { protected get; set; }
    }
}
