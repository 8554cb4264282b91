namespace Obrotro.DeliveryServices.Authentication.ExplicitFeature.Views
{
    /// <summary>
    ///  Explicit Controller Constants.
    /// </summary>
    public class ExplicitConstants
    {
        /// <summary>
        ///  Authenticate Action Name.
        /// </summary>
        public const string AuthenticateViewName = "Authenticate";
    }
}
