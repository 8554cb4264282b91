namespace com.obrotro.wing.core
{
    /// <summary>
    /// The id that a resource of an aggregation group has whichever farm of the group publishes
    /// it: the group, the folder and the display name, after a prefix that no farm id carries.
    /// </summary>
    public static class AggregatedResourceId
    {
        public const string Prefix = "Aggregated";

        public static string Format(string aggregationGroup, string folder, string displayName)
        {
            return Prefix + "." + aggregationGroup + "." + folder + "." + displayName;
        }
    }
}
