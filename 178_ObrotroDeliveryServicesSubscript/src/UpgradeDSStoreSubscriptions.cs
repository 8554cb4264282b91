/*
 * Runs the subscription upgrade for each named store as a PowerShell cmdlet and turns each outcome
 * into a StoreUpgradeStatus. Every store gets an entry even when its upgrade throws. The whole
 * list is written to the pipeline once, after the loop, and failed stores also raise warnings or
 * error records.
 */
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    [Cmdlet(VerbsData.Update, "DSStoreSubscriptions")]
    public class UpgradeDsStoreSubscriptions : DsStoreSubscriptionsCmdletBase
    {
        [Parameter(Mandatory = true)]
        public string[] StoreNames { get; set; }

        protected override void ProcessRecord()
        {
            using (var logger = CreateCmdletTracer())
            {
                int totalStores = StoreNames.Length;
                // Post-incremented when the message is built, so the first store reads as 1 of
                // totalStores.
                int currentStore = 1;
                var updates = new List<StoreUpgradeStatus>();
                var subscriptionsController = new SubscriptionsController();

                foreach (string storeName in StoreNames)
                {
                    // Stays Failure when an exception other than DatabaseConnectionException
                    // escapes, because that catch block does not set it.
                    var result = UpgradeResult.Failure;
                    
                    try
                    {
                        ClearProgress(GetStoreProgressUpdateMessage(currentStore++, totalStores, storeName));

                        string name = storeName;
                        // The confirmation lambda runs only when the store is already marked as
                        // updated; if the user declines, the call returns AlreadyMigrated and no
                        // data is moved.
                        result = subscriptionsController.UpgradeSubscriptions(storeName, ReportProgress,
                                        alreadyUpgradedConfirmationAction: () =>
                                            ShouldContinue(String.Format(Resources.ConfirmUpgradeBody, name),
                                                Resources.ConfirmUpgradeTitle),
                                        chunkSize: ChunkSize);
                    }
                    catch (DatabaseConnectionException ex)
                    {
                        result = UpgradeResult.CouldNotConnectToDatabase;
                        WriteWarning(ex.Message);
                    }
                    catch (Exception e)
                    {
                        WriteError(new ErrorRecord(e, UpgradeResult.Failure.ToString(), ErrorCategory.NotSpecified, storeName));

                    }
                    finally
                    {
                        // Runs whether or not the upgrade threw, so updates holds one entry per
                        // name in StoreNames, duplicates included.
                        updates.Add(new StoreUpgradeStatus(storeName, result));
                        LogAndTraceStatus(result, storeName);
                    }
                }

                WriteObject(updates);
            }
        }

        private void LogAndTraceStatus(UpgradeResult status, string storeName)
        {
            // Only the three configuration outcomes add a warning here; CouldNotConnectToDatabase
            // and Failure were already reported in the catch blocks, and Migrated and
            // AlreadyMigrated add nothing.
            switch (status)
            {
                case UpgradeResult.NoConnectionStringFound:
                    WriteWarning(string.Format(Resources.ConnectionStringNotFound, storeName));
                    break;

                case UpgradeResult.NoProviderNameFound:
                    WriteWarning(string.Format(Resources.ProviderNameNotFound, storeName));
                    break;

                case UpgradeResult.CouldNotFindStore:
                    WriteWarning(string.Format(Resources.StoreNotFound, storeName));
                    break;
            }
        }

        private string GetStoreProgressUpdateMessage(int currentStore, int storesCount, string storeName)
        {
            // A single store gets a message without the position counter.
            if (storesCount == 1)
            {
                return string.Format(Resources.UpgradingSingleStoreStatusMessage, storeName);
            }
            return string.Format(Resources.UpgradingMultipleStoresStatusMessage, currentStore, storesCount, storeName);
        }
    }

    public class StoreUpgradeStatus
    {
        public string StoreName;
        public UpgradeResult Status;

        public StoreUpgradeStatus(string storeName, UpgradeResult status)
        {
            StoreName = storeName;
            Status = status;
        }
    }
}
