/*
 * Outcomes of one store's upgrade; the cmdlet's exception handling sets Failure and
 * CouldNotConnectToDatabase.
 */
namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    public enum UpgradeResult
    {
        CouldNotFindStore,
        AlreadyMigrated,
        NoConnectionStringFound,
        NoProviderNameFound,
        Migrated,
        Failure,
        CouldNotConnectToDatabase,
    }
}
