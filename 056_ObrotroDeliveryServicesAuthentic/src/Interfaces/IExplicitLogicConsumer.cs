namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces
{
    /// <summary>
    /// A controller that the ExplicitLogicConsumer filter hands the explicit logic to.
    /// </summary>
    public interface IExplicitLogicConsumer
    {
        IExplicit ExplicitLogic { get; set; }
    }
}
