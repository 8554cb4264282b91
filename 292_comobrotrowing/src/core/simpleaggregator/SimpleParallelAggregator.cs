/*
 * Queries every farm concurrently through asynchronous delegate calls and returns the results in
 * the same order as Sources, for the base class to merge.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// SimpleParallelAggregator which implements the findResources functionality
	/// in the parallel fashion.
	/// </summary>
	public class SimpleParallelAggregator : AggregatorBase
	{
		public SimpleParallelAggregator(List<IProvider> sources) : base(sources)
		{
		}

		#region AggregatorBase Methods

		protected override EnumerationResult[] GetFarmsResources(Query query, Context env, int maxResources)
		{
			// A single farm is queried directly on the calling thread, with no asynchronous call.
			if (Sources.Count == 1)
			{
				return new[] { findResourceSingleFarm(Sources[0], query, env) };
			}
			// parallel search
			var searchResults = new IAsyncResult[Sources.Count];
			Perform del = findResourceSingleFarm;
			var i = 0;
			foreach (var provider in Sources)
			{
				searchResults[i++] = del.BeginInvoke(provider, query, env, null, null);
			}
			var enumResults = new EnumerationResult[Sources.Count];
			i = 0;
			// EndInvoke waits for each farm in source order, so the total wait is set by the
			// slowest farm. findResourceSingleFarm catches exceptions, so failures arrive inside
			// the results.
			foreach (var results in searchResults) enumResults[i++] = del.EndInvoke(results);
			return enumResults;			
		}
		#endregion
		protected delegate EnumerationResult Perform(IProvider provider, Query query, Context env);
	} // SimpleParallelAggregator
} // namespace com.obrotro.wing.core.simpleaggregator
