/*
 * Searches a tree of providers by walking it depth first with an explicit stack. A transformer
 * leads to its single source, and an aggregator leads to each of its sources. The two Find methods
 * share this walk and differ only in the test used to collect visited nodes, so matches come back
 * in visit order.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.WING.Helpers
{
    public static class ProviderUtilities
    {
        public static List<T> FindProvidersByType<T>(IProvider provider)
        {
            var found = new List<T>();
            VisitProviderTree(provider, prov => CollectIfCorrectType(prov, found));
            return found;
        }

        public static List<IProvider> FindProvidersWhere(IProvider provider, System.Predicate<IProvider> filter)
        {
            var found = new List<IProvider>();
            VisitProviderTree(provider, prov => CollectIf(prov, filter, found));
            return found;
        }

        /// <summary>
        /// Each popped node is visited before its children. A node that is both a transformer and
        /// an aggregator is followed only through its transformer source. No visited set is kept,
        /// so a provider reachable by two paths is visited twice.
        /// </summary>
        public static void VisitProviderTree(IProvider root, System.Action<IProvider> visitorAction)
        {
            var unprocessed = new Stack<IProvider>();
            unprocessed.Push(root);
            while (unprocessed.Count > 0)
            {
                IProvider current = unprocessed.Pop();
                visitorAction(current);

                var transformer = current as ITransformer;
                if (transformer != null)
                {
                    unprocessed.Push(transformer.Source);
                }
                else
                {
                    var aggregator = current as IAggregator;
                    if (aggregator != null)
                    {
                        IEnumerable<IProvider> sources = aggregator.Sources;
                        // Sources are pushed in reverse so that the first one pops first; for
                        // sources A, B, C the visit order is A, B, C.
                        foreach (IProvider aggregatedSource in sources.Reverse())
                        {
                            unprocessed.Push(aggregatedSource);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes object so the type test works for any T, including interfaces; a null candidate
        /// never matches.
        /// </summary>
        private static void CollectIfCorrectType<T>(object candidate, ICollection<T> collected)
        {
            if (candidate is T)
                collected.Add((T) candidate);
        }

        private static void CollectIf<T>(T candidate, System.Predicate<T> test, ICollection<T> collected)
        {
            if (test(candidate))
                collected.Add(candidate);
        }




    }
}
