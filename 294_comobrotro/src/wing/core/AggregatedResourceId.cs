namespace com.obrotro.wing.core
{
    /// <summary>
    /// The id that a resource of an aggregation group has whichever farm of the group publishes
    /// it: the group, the folder and the display name, after a prefix that no farm id carries.
    /// </summary>
    public sealed class AggregatedResourceId
    {
        public const string Prefix = "Aggregated";

        private AggregatedResourceId(string aggregationGroupName)
        {
            AggregationGroupName = aggregationGroupName;
        }

        /// <summary>
        /// The aggregation group that the id names.
        /// </summary>
        public string AggregationGroupName { get; private set; }

        public static string Format(string aggregationGroup, string folder, string displayName)
        {
            return Prefix + "." + aggregationGroup + "." + folder + "." + displayName;
        }

        /// <summary>
        /// Whether the id is an aggregated resource id (it has the prefix and names a group).
        /// </summary>
        public static bool IsAggregationId(string id)
        {
            return TryParse(id) != null;
        }

        /// <summary>
        /// The parts of an aggregated resource id; null for any other id.
        /// </summary>
        public static AggregatedResourceId TryParse(string id)
        {
            AggregatedResourceId result;
            return TryParse(id, out result) ? result : null;
        }

        public static bool TryParse(string id, out AggregatedResourceId result)
        {
            result = null;
            if (id == null || !id.StartsWith(Prefix + ".", System.StringComparison.Ordinal))
            {
                return false;
            }

            int groupStart = Prefix.Length + 1;
            int groupEnd = id.IndexOf('.', groupStart);
            if (groupEnd <= groupStart)
            {
                return false;
            }

            result = new AggregatedResourceId(id.Substring(groupStart, groupEnd - groupStart));
            return true;
        }
    }
}
