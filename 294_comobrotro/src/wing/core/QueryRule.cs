using System;
using System.Linq;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// One condition of a query: the named attribute of a resource has a value that equals
    /// (HAS_VALUE) or starts with (HAS_VALUE_STARTING) one of the rule's values. An empty value
    /// with HAS_VALUE_STARTING matches every resource that has the attribute at all.
    /// </summary>
    public class QueryRule
    {
        public QueryRule(string attributeName, QueryOperator queryOperator, params string[] values)
        {
            if (attributeName == null)
            {
                throw new ArgumentNullException("attributeName");
            }
            AttributeName = attributeName;
            QueryOperator = queryOperator;
            Values = values ?? new string[0];
        }

        public string AttributeName { get; private set; }

        public QueryOperator QueryOperator { get; private set; }

        public string[] Values { get; private set; }

        public bool matches(Resource resource)
        {
            var attributeValues = resource[AttributeName];
            return attributeValues != null &&
                   attributeValues.Any(value => value != null && Values.Any(wanted => matches(value.ToString(), wanted)));
        }

        /// <summary>
        /// True when every resource that the other rule matches is matched by this one too.
        /// </summary>
        public bool isSuperSet(QueryRule other)
        {
            if (other == null || other.AttributeName != AttributeName)
            {
                return false;
            }
            if (QueryOperator == QueryOperator.HAS_VALUE && other.QueryOperator != QueryOperator.HAS_VALUE)
            {
                return false;
            }
            return other.Values.All(otherValue => Values.Any(value => matches(otherValue, value)));
        }

        private bool matches(string value, string wanted)
        {
            return QueryOperator == QueryOperator.HAS_VALUE_STARTING
                ? value.StartsWith(wanted, StringComparison.Ordinal)
                : value == wanted;
        }

        public override bool Equals(object obj)
        {
            var other = obj as QueryRule;
            return other != null && other.AttributeName == AttributeName && other.QueryOperator == QueryOperator &&
                   other.Values.SequenceEqual(Values);
        }

        public override int GetHashCode()
        {
            return Values.Aggregate(AttributeName.GetHashCode() ^ QueryOperator.GetHashCode(),
                                    (hash, value) => hash * 31 + (value == null ? 0 : value.GetHashCode()));
        }
    }
}
