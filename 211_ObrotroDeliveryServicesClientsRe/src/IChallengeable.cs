/*
 * Lets an implementing type expose an ObneZoChallenge that callers can both read and replace.
 */
namespace Obrotro.DeliveryServicesClients.Resources
{
    using Obrotro.DeliveryServicesClients.Utilities;

    public interface IChallengeable
    {
        ObneZoChallenge Challenge
        {
            get;
            set;
        }
    }
}
