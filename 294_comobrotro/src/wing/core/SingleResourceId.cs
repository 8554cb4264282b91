namespace com.obrotro.wing.core
{
    /// <summary>
    /// The id of a resource published by one farm: the farm's name, a dot and the resource's name
    /// at the farm, so ids of one farm share its name as prefix.
    /// </summary>
    public static class SingleResourceId
    {
        public static string Format(string sourceName, string idAtSource)
        {
            return sourceName + "." + idAtSource;
        }
    }
}
