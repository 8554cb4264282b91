using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using System.Linq;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// Base class for the aggregator. Contains common functionality for all the Aggregators.
	/// </summary>
	public abstract class AggregatorBase : IAggregator
	{
		/// <summary>
		/// Sources must be non-null. An empty list is accepted, and the list is kept by reference
		/// rather than copied.
		/// </summary>
		protected AggregatorBase(List<IProvider> sources)
		{
			if (sources == null)
			{
				throw new ArgumentNullException("sources");
			}
			Sources = sources;
		}

		public const int PrimaryFarmIndex = 0;

		#region Properties

		/// <summary>
		/// Sources being managed by the aggregator
		/// </summary>
		/// <returns>Sources configured as list of IProvider</returns>
		public List<IProvider> Sources { get; private set; }

		/// <summary>
		/// Multi farm authentication mode.
		/// </summary>
		public MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }

		#endregion

		/// <summary>
		/// Method to find resources from multiple farms.
		/// The return Status values shall be in order of precedence.
		/// </summary>
		/// <param name="query">Query</param>
		/// <param name="env">Context</param>
		/// <returns>QueryResults</returns>
		public QueryResult findResources(Query query, Context env)
		{
			// A ONE query stops after the first resource. Otherwise there is no practical cap.
			int maxResults = (query.SelectType == Query.QuerySelectType.ONE) ? 1 : int.MaxValue;

			// Null entries are dropped here. In the serial aggregator, farms that were never
			// queried after an early stop leave null slots.
			var enumResults = GetFarmsResources(query, env, maxResults).Where(res => res != null).ToArray();
			var resources = ExtractResources(enumResults, maxResults);

			// When enough resources were found, the query succeeds outright and any farm errors
			// are ignored.
			if (resources.Count >= maxResults)
			{
				return new QueryResult(resources, QueryStatus.ALL_SOURCES_COMPLETED);
			}

			// managing exceptions 
			SourceIOException sourceException = null;
			// These flags start true and are cleared by the first farm that answers without error.
			// With no results at all they stay true, but nothing is thrown because
			// anyFarmReported stays false.
			var noFarmSucceeded = true;
			var everyFailureUnavailable = true;
			var anyFarmReported = false;
			var componentFaults = new List<Exception>();

			foreach (var res in enumResults)
			{
				if (res.Error == null)
				{
					// we've found a farm that is ok
					noFarmSucceeded = false;
					everyFailureUnavailable = false;
					// A healthy farm also sets this flag. So the throws below happen only when
					// every farm failed and at least one failure was a source or token fault.
					anyFarmReported = true;
				}
				else if (res.Error is SourceIOException)
				{
					// we've found a farm that is faulted or unavailable
					sourceException = sourceException ?? (SourceIOException)res.Error;
					anyFarmReported = true;
					// This stays true only while every source failure seen is a
					// SourceUnavailableException.
					everyFailureUnavailable = everyFailureUnavailable && (res.Error is SourceUnavailableException);
				}
				else if (res.Error is AccessTokenException)
				{
					anyFarmReported = true;
					componentFaults.Add(res.Error);
				}
				else
				{
					componentFaults.Add(res.Error);
				}
			}

			PerfTimer.record(@"SimpleAggregator(Complete)");

			if (componentFaults.Count > 0)
			{
				foreach (var exception in componentFaults)
				{
					WingTraceHelper.Tracer.WriteError("Exception encountered while enumerating resources : {0}", exception);
				}
				// Any non-source error takes priority over everything else. Only the first one is
				// rethrown after all of them are traced.
				throw componentFaults[0];
			}

			// When every farm failed, an all-unavailable failure maps to
			// SourceUnavailableException. Any other source failure maps to SourceIOException.
			if (everyFailureUnavailable && anyFarmReported)
			{
				throw new SourceUnavailableException("No sources returned a result", sourceException);
			}
			if (noFarmSucceeded && anyFarmReported)
			{
				throw new SourceIOException("No XML services available.", sourceException);
			}
			// The seed (QueryStatus)(-1) is replaced by the status with the highest precedence
			// across farms. With no results the seed is returned unchanged.
			return new QueryResult(resources, enumResults.Where(res => res != null).Select(res => res.Status).Aggregate((QueryStatus)(-1), (status, newStatus) => newStatus.isHigherPrecedenceThan(status) ? newStatus : status));
		} 

		/// <summary>
		/// Collates application resources from all the enumration results.
		/// The application resources are being collated in the order of array given.
		/// </summary>
		/// <param name="results">enumeration results from multiple farms </param>
		/// <param name="maxResources">maximum number of resources to be collated</param>
		/// <returns>list of collated application resources</returns>
		private static List<Resource> ExtractResources(IEnumerable<EnumerationResult> results, int maxResources)
		{
			// Resources are taken in farm order and truncated to maxResources. Farms with an
			// error, a null list or status -1 contribute nothing.
			return results.Where(res => (res.Error == null) && (res.Status != (QueryStatus)(-1)) && (res.FarmResources != null))
				.SelectMany(res => res.FarmResources)
				.Take(maxResources).ToList();
		}

		/// <summary>
		/// For one farm, it queries the resources and parses the results and applies extra level of filtering.
		/// Any exception from xml service adaptor is returned as is. 
		/// </summary>
		/// <param name="provider">one farm provider</param>
		/// <param name="query">Wing Query</param>
		/// <param name="env">Context</param>
		/// <returns>EnumerationResult for one farm</returns>
		protected EnumerationResult findResourceSingleFarm(IProvider provider, Query query, Context env)
		{
			// A farm counts as completed unless the provider reports otherwise.
			var enumResult = new EnumerationResult { Status = QueryStatus.ALL_SOURCES_COMPLETED };
			try
			{
				var queryResult = provider.findResources(query, env);
				enumResult.Status = queryResult.Status;
				// Status -1 marks a result without usable resources, so FarmResources stays null.
				if (queryResult.Status != (QueryStatus)(-1))
				{
					enumResult.FarmResources = query.filter(queryResult.Resources);
				}
			}
			catch (SourceIOException sourceException)
			{
				enumResult.Error = sourceException;
				// Source failures are marked SEE_ART_FOR_FAILURES. Other exceptions keep the
				// default status and are told apart only by Error.
				enumResult.Status = QueryStatus.SEE_ART_FOR_FAILURES;
			}
			catch (Exception exception)
			{
				enumResult.Error = exception;
			}

			return enumResult;
		}

		#region IAggregator Members

		/// <summary>
		/// Simple Aggregator does not maintain 'open' resources at this time and hence Dispose method doesnt really have anything to clean
		/// </summary>
		public void Dispose()
		{			
			
		}

		#endregion

		/// <summary>
		/// For all the farms in the aggregator, get resources for xenapp query.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="env"></param>
		/// <param name="maxCount"></param>
		/// <returns></returns>
		protected abstract EnumerationResult[] GetFarmsResources(Query query, Context env, int maxCount);
	} // AggregatorBase
} // namespace com.obrotro.wing.core.simpleaggregator
