/*
 * Exposes the credential wallet as a WCF service. Each call checks a read or write role, forwards
 * to the wallet, turns the resulting entry into a Credentials message and reports its duration to
 * the metrics. Construction picks a replicated or stand-alone wallet from the settings and then
 * hands the metrics to it. Failures are logged and rethrown as a FaultException that carries only
 * the original message.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.DataModel;
using Obrotro.DeliveryServices.CredentialWallet.Helpers;
using Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters;
using Obrotro.DeliveryServices.DataContainer;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.WCFService
{
    /// <summary>
    /// One instance handles all calls concurrently, so anything shared here, such as the metrics,
    /// is used from several threads at once.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CredentialWalletService : ICredentialWalletService
    {
        private readonly Authorizer ReadRole;
        private readonly Authorizer WriteRole;
        /// <summary>
        /// This field is static, so every instance shares it; setting Metrics on any instance
        /// replaces it for all of them.
        /// </summary>
        private static CredentialWalletMetrics metrics;

        public CredentialWalletService(ICredentialWalletSettings credentialWalletSettings, CredentialWalletMetrics metrics)
        {
            if (credentialWalletSettings == null)
            {
                throw new ArgumentNullException("credentialWalletSettings");
            }
            // Replication is used only when replication settings exist and enable it; a missing
            // settings block falls back to the stand-alone wallet.
            if (credentialWalletSettings.ReplicationSettings != null && credentialWalletSettings.ReplicationSettings.Replicate)
            {
                TraceHelper.Tracer.WriteVerbose("[CredentialWalletService] Creating Replicated Wallet");
                Wallet = new BL.ReplicatedCredentialWallet(credentialWalletSettings);
            }
            else
            {
                TraceHelper.Tracer.WriteVerbose("[CredentialWalletService] Creating stand-alone Wallet");
                Wallet = new BL.CredentialWallet(credentialWalletSettings);
            }
            // The wallet must exist before this assignment, because the Metrics setter hands the
            // metrics to the wallet only when Wallet is not null.
            Metrics = metrics;
            ReadRole = new Authorizer(credentialWalletSettings.Endpoint, "read");
            WriteRole = new Authorizer(credentialWalletSettings.Endpoint, "write");
        }

        public BL.ICredentialWallet Wallet { get; private set; }

        public CredentialWalletMetrics Metrics
        {
            get
            {
                return metrics;
            }
            set
            {
                metrics = value;
                if (Wallet != null)
                {
                    Wallet.SetSecureEntryCollectionMetrics(metrics);
                }
            }
        }

        public Credentials Store(byte[] encryptedPassword, TimeSpan suggestedLifetime)
        {
            // The role check sits outside the try, so whatever it throws reaches the caller as is,
            // without logging, fault wrapping or timing.
            WriteRole.Demand();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                ICredentialWalletEntry entry = Wallet.Store(encryptedPassword, suggestedLifetime);
                if (encryptedPassword != null)
                {
                    // Zeroes the caller's password bytes once Wallet.Store has returned.
                    Array.Clear(encryptedPassword, 0, encryptedPassword.Length);
                }
                return CredentialsFactory.Create(entry);
            }
            catch (Exception ex)
            {
                WalletLogger.StoreEntryError(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                // Stopping and reporting in finally times failed calls as well as successful ones.
                stopwatch.Stop();
                if (Metrics != null)
                {
                    Metrics.ReportStore(stopwatch.Elapsed);
                }
            }
        }

        public Credentials Retrieve(byte[] index)
        {
            ReadRole.Demand();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                ICredentialWalletEntry entry = Wallet.Retrieve(new SecureEntryIndex(index));
                // When the wallet returns no entry, the factory returns null, and so does this
                // call.
                return CredentialsFactory.Create(entry);
            }
            catch (Exception ex)
            {
                WalletLogger.RetrieveEntryError(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                if (Metrics != null)
                {
                    Metrics.ReportRetrieve(stopwatch.Elapsed);
                }
            }
        }

        public void Delete(byte[] index)
        {
            WriteRole.Demand();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                Wallet.Delete(new SecureEntryIndex(index));
            }
            catch (Exception ex)
            {
                WalletLogger.DeleteEntryError(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                if (Metrics != null)
                {
                    Metrics.ReportDelete(stopwatch.Elapsed);
                }
            }
        }
    }
}
