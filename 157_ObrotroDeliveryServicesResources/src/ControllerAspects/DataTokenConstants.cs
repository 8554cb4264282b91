namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Provides keys used for values that are put into and read out of route data tokens.
    /// </summary>
    /// <remarks>
    /// This could be broken out further into sub directories to satisfy consumers who target only Win32 or only
    /// Web. So, if you must consume these keys, you should consider that. I.e., its just code smell, not a bug or a
    /// compile environment problem if you create objects referencing these keys.
    /// </remarks>
    public static class DataTokenConstants
    {
        // Win32 Only values:
        internal const string RESOURCES_MANAGER_KEY = "ResourcesManager";
        /// <summary>
        /// Both keys are internal, so only this assembly can read or write these route data tokens;
        /// producer and consumer must use the same string.
        /// </summary>
        internal const string RESOURCES_MANAGER_ENTRY_NAME_KEY = "ResourcesManagerEntryName";
    }
}
