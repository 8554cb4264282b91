namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// The kind of farm; only Web farms are reached through the SSL relay.
    /// </summary>
    public enum FarmType
    {
        Web,
        PN,
        Services,
        AppController
    }
}
