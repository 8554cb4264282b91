using System.Collections.Generic;
using com.obrotro.wing;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// Simple aggregator class does the serial query of all the sources in the aggregator.
	/// </summary>
	public class SimpleAggregator : AggregatorBase
	{
		public SimpleAggregator(List<IProvider> sources) : base(sources)
		{
		}

		#region AggregatorBase Methods

		protected override EnumerationResult[] GetFarmsResources(Query query, Context env, int maxResults)
		{
			// The array has one slot per source. Slots after an early stop stay null, and the
			// caller filters them out.
			var enumResults = new EnumerationResult[Sources.Count];
			var totalResources = 0;
			var index = 0;
			foreach (var provider in Sources)
			{
				var enumResult = findResourceSingleFarm(provider, query, env);
				enumResults[index++] = enumResult;
				// Only successful farms count toward the limit. With maxResults 1, the loop stops
				// after the first farm that returns any resource.
				if (enumResult.FarmResources != null)
				{
					totalResources += enumResult.FarmResources.Count;
					if (totalResources >= maxResults)
						break;
				}
			}
			return enumResults;
		}

		#endregion
	} // SimpleAggregator
} // namespace com.obrotro.wing.core.simpleaggregator
