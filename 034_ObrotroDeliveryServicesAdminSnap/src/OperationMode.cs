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
        Full
    }
}
