using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// What a provider is asked for: the resources that meet every rule, how many of them
    /// (SelectType) and from which sources (SourceSelectorType). Two queries with the same
    /// settings and rules are equal, so a query can key a cache.
    /// </summary>
    public class Query
    {
        public enum QuerySelectType
        {
            All,
            Launch,
            Select,
            SelectBestOnly,
            String,
            ALL = All,
            ONE = SelectBestOnly,
            Resource = Launch,
            RESOURCE = Launch,
            STRING = String
        }

        public enum QuerySourceSelectorType
        {
            AllSources,
            ExplicitSources,
            ALL = AllSources
        }

        public Query()
            : this(QuerySelectType.All, QuerySourceSelectorType.AllSources, new QueryRule[0])
        {
        }

        public Query(QuerySelectType selectType, QuerySourceSelectorType sourceSelectorType, IEnumerable<QueryRule> rules)
        {
            SelectType = selectType;
            SourceSelectorType = sourceSelectorType;
            Rules = new List<QueryRule>(rules);
        }

        public Query(QuerySelectType selectType, QuerySourceSelectorType sourceSelectorType, params QueryRule[] rules)
            : this(selectType, sourceSelectorType, (IEnumerable<QueryRule>)rules)
        {
        }

        public Query(Query query)
            : this(query.SelectType, query.SourceSelectorType, query.Rules)
        {
        }

        public QuerySelectType SelectType { get; set; }

        public QuerySourceSelectorType SourceSelectorType { get; set; }

        public List<QueryRule> Rules { get; private set; }

        /// <summary>
        /// The resources that meet every rule, in their order.
        /// </summary>
        public List<Resource> filter(IEnumerable<Resource> resources)
        {
            return resources.Where(resource => Rules.All(rule => rule.matches(resource))).ToList();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Query;
            return other != null && other.SelectType == SelectType && other.SourceSelectorType == SourceSelectorType &&
                   other.Rules.SequenceEqual(Rules);
        }

        public override int GetHashCode()
        {
            return Rules.Aggregate(SelectType.GetHashCode() * 31 + SourceSelectorType.GetHashCode(),
                                   (hash, rule) => hash * 31 + rule.GetHashCode());
        }
    }
}
