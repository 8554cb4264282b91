namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The client device details that a request's parameters carry.
    /// </summary>
    public interface IClientParameters
    {
        string ClientName { get; }

        string ClientAddress { get; }

        string DeviceId { get; }
    }
}
