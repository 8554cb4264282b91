namespace Obrotro.GroupPolicy.Schema
{
    /// <summary>
    /// How an object is shown when it is selected.
    /// </summary>
    internal enum SelectObjectViewMode
    {
        /// <summary>
        /// Only the name is shown.
        /// </summary>
        NameOnly = 0,

        /// <summary>
        /// The name and the value are shown.
        /// </summary>
        NameValuePair = 1,
    }
}
