/*
 * Holds one process-wide Tracer, fetched once from TracerManager under the shared prefix plus
 * "PersistentDictionary", which the logger and the replicated dictionary both write through.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics
{
    public static class PersistentDictionaryTracer
    {
        #region Public Attributes

        internal static readonly string PersistentDictionaryTracerName = TracerManager.OBROTRO_PREFIX + "PersistentDictionary";

        private static readonly Tracer tracer = TracerManager.GetTracer(PersistentDictionaryTracerName);

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }

        #endregion
    }
}
