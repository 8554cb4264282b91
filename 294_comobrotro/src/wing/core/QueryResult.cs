using System.Collections.Generic;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// The resources a provider found for a query, with how complete the answer is.
    /// </summary>
    public class QueryResult
    {
        public QueryResult(IEnumerable<Resource> resources)
            : this(resources, QueryStatus.FULL)
        {
        }

        public QueryResult(IEnumerable<Resource> resources, QueryStatus status)
        {
            Resources = new List<Resource>(resources ?? new Resource[0]);
            Status = status;
        }

        public List<Resource> Resources { get; private set; }

        public QueryStatus Status { get; private set; }

        public static QueryResult empty()
        {
            return new QueryResult(new Resource[0], QueryStatus.FULL);
        }

        /// <summary>
        /// The answer of a provider that the query does not concern.
        /// </summary>
        public static QueryResult notApplicable()
        {
            return new QueryResult(new Resource[0], QueryStatus.NOT_APPLICABLE);
        }
    }
}
