namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    /// <summary>
    /// Admin Console Operation Mode.
    /// </summary>
    public enum OperationMode
    {
        /// <summary>
        ///  Mode where Admin Console (DSA-CP) was started for the first time.
        /// </summary>
        FirstUse,

        /// <summary>
        /// The multiple tenant.
        /// </summary>
        MultipleTenant,

        /// <summary>
        /// The initial configuration.
        /// </summary>
        InitialConfiguration,

        /// <summary>
        /// The full.
        /// </summary>
        Full,

        /// <summary>
        /// Side by side with the other product's console: this console manages only the portal pages.
        /// </summary>
        IsolatedForPortalPages,

        /// <summary>
        /// The mode that the framework holds is empty.
        /// </summary>
        Unknown,

        // The same modes under the names that the snap-in, its root node, plug-in discovery and
        // the welcome screen use.
        FirstTimeConfiguration = FirstUse,
        SoloFirstUse = FirstUse,
        MultiTenant = MultipleTenant,
        Normal = InitialConfiguration,
        InitialConfig = InitialConfiguration,
        Winterpark = Full,
        SoloRun = Full,
        FullConfig = Full
    }
}
