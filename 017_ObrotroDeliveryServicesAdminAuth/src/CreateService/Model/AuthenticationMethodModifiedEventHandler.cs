namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    /// <summary>
    /// Represents the method that handles the changed state of an authentication method.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">An <see cref="AuthenticationMethodModifiedArgs"/> that contains the event data.</param>
    public delegate void AuthenticationMethodChangedHandler(object sender, AuthenticationMethodModifiedArgs args);
}
