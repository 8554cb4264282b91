/*
 * Registers the wallet's Windows performance counter category at install time. The constructor
 * builds one PerformanceCounterInstaller for a single-instance category, fills it with creation
 * data from three counter helper types, and attaches it as a child installer. The install tooling
 * finds the class through its RunInstaller attribute, and the base Installer runs the child's
 * steps.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters.Admin {
    /// <summary>
    /// RunInstaller(true) makes installutil and setup projects create this class; without it the
    /// category is never registered.
    /// </summary>
    [RunInstaller(true)]
    public class WalletPerformanceCounterInstaller : Installer {
        private readonly PerformanceCounterInstaller countersInstaller;

        public WalletPerformanceCounterInstaller() {
            // SingleInstance means the counters carry no instance name, so every process writing
            // to this category shares one set of values. CategoryHelp reuses the category name as
            // its help text.
            countersInstaller = new PerformanceCounterInstaller {
                                                                    CategoryName = PerformanceCounterConstants.Category,
                                                                    CategoryHelp =
                                                                        PerformanceCounterConstants.
                                                                            Category,
                                                                    CategoryType =
                                                                        PerformanceCounterCategoryType.
                                                                            SingleInstance
                                                                };

            // Each operation name is passed as a base name, and the averaging-rate helper builds
            // that operation's creation data from it.
            countersInstaller.Counters.AddRange(
                AveragingRateTotalCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.DeleteCounterBaseName));

            countersInstaller.Counters.AddRange(
                AveragingRateTotalCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.StoreCounterBaseName));

            countersInstaller.Counters.AddRange(
                AveragingRateTotalCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.RetrieveCounterBaseName));

            // Counter names must be distinct within the category, or creating the category fails.
            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.EntryCountName));

            countersInstaller.Counters.AddRange(
                MicrosecondTimeCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.PurgeTimeName));

            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.PurgeMissedCountName));

            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.MaxGenerationToPurgeCountName));

            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.GCGeneration0CollectionCountName));

            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.GCGeneration1CollectionCountName));

            countersInstaller.Counters.AddRange(
                Int64ItemsCounter.CreateCounterCreationData(
                    PerformanceCounterConstants.GCGeneration2CollectionCountName));

            // Adding the configured installer to Installers is what makes the base class run it
            // during install, rollback and uninstall.
            Installers.AddRange(new Installer[]
                                {
                                    countersInstaller
                                });
        }
    }
}
