using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Certificates.Abstractions
{
    /// <summary>
    /// Provides access to the Delivery Services certificate store.
    /// </summary>
    public class CertificateStoreBase : ICertificateStore
    {
        /// <summary>
        /// The StoreLocation for Delivery Services.
        /// </summary>
        /// <remarks>
        /// This is hard coded, there was discussion that this could be a configurable value,
        /// let's scope this only to deliver the ability to manage certificates for Delivery
        /// Services.
        /// </remarks>
        public const StoreLocation DSStoreLocation = StoreLocation.LocalMachine;

        /// <summary>
        /// Gets the Delivery Services Certificate Store.
        /// </summary>
        /// <remarks>
        /// The caller must open and close the returned X509 Store.
        /// </remarks>
        /// <returns>A new X509 Store instance.</returns>
        public virtual X509Store Store
        {
            get
            {
                // The store name comes from settings, but the location is always LocalMachine,
                // matching DSStoreLocation.
                string certificateStoreName = Framework.Settings.CertificateStoreName.Name;

                Trace.Tracer.WriteInformation("Opening Delivery Service certificate store: {0} at {1}", certificateStoreName, StoreLocation.LocalMachine);

                // Each access builds a new, unopened X509Store, so every caller opens and closes
                // its own instance.
                return new X509Store(certificateStoreName, StoreLocation.LocalMachine);
            }
        }

        /// <summary>
        /// Retrieves all the certificates in the Delivery Services store.
        /// </summary>
        /// <returns>List of certificates.</returns>
        public virtual ReadOnlyCollection<X509Certificate2> Certificates
        {
            get
            {
                Tracer t = Trace.Tracer;
                t.WriteInformation("Obtain certificates from Delivery Service certificate store");

                List<X509Certificate2> certificates = new List<X509Certificate2>();

                X509Store store = this.Store;
                X509Certificate2Collection collection = null;
                // Opened read-only so listing never needs write access to the machine store.
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    collection = store.Certificates;
                    foreach (X509Certificate2 c in collection)
                    {
                        t.WriteInformation("Certificate: {0} with thumbprint {1} ", c.SubjectName.Name, c.Thumbprint);
                        // Each certificate is copied so the store's own instances can be reset
                        // below while the caller keeps usable copies.
                        certificates.Add(new X509Certificate2(c));
                    }
                }
                finally
                {
                    // Null only if reading store.Certificates threw; otherwise every store-owned
                    // instance is reset to release its native context.
                    if (collection != null)
                    {
                        foreach (X509Certificate2 c in collection)
                        {
                            c.Reset();
                        }
                    }
                    // Closed in the finally so the store is released even when enumeration or
                    // tracing throws.
                    store.Close();
                }

                // Read-only wrapper; an empty store yields an empty collection, never null.
                return new ReadOnlyCollection<X509Certificate2>(certificates);
            }
        }

        /// <summary>
        /// Adds a certificate to the Delivery Services Certificate Store.
        /// </summary>
        /// <param name="certificate">The certificate to add.</param>
        /// <exception cref="ArgumentException">If the method does not receive a valid certificate.</exception>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", Justification = "Certificate store is a defined implementation.")]
        public void AddCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new System.ArgumentNullException("certificate");
            }

            X509Store store = this.Store;
            try
            {
                // Opening for ReadWrite needs write permission on the LocalMachine store; a
                // failure here still reaches Close in the finally.
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Retrieves a specific certificate in the Delivery Services store.
        /// </summary>
        /// <param name="thumbprint">The certificate we want to retrieve.</param>
        /// <returns>List of certificates.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", Justification = "Validated by 'CertificateS.Certificates'.")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Type is defined by Microsoft.")]
        public IList<X509Certificate2> GetCertificate(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new System.ArgumentNullException("thumbprint");
            }

            // Each call reopens the store and copies every certificate, so the lookup costs a full
            // enumeration.
            ReadOnlyCollection<X509Certificate2>  certificates = this.Certificates;
            if (certificates==null)
            {
                return null;
            }

            // Case-insensitive match, so "ab12" and "AB12" find the same certificate; returns an
            // empty list when nothing matches.
            return new List<X509Certificate2>(from c in certificates where string.Compare(c.Thumbprint, thumbprint, true) == 0 select c);
        }

        /// <summary>
        /// Removes a certificate for the Delivery Services Certificate Store.
        /// </summary>
        /// <param name="toBeRemoved">The certificate to be removed.</param>
        /// <exception cref="ArgumentException">If the method does not receive a valid certificate.</exception>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", Justification = "Certificate store is a defined implementation.")]
        public void RemoveCertificate(X509Certificate2 toBeRemoved)
        {
            if (toBeRemoved == null)
            {
                throw new System.ArgumentNullException("toBeRemoved");
            }

            X509Store store = this.Store;
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(toBeRemoved);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes all certificates from the Delivery Services Store.
        /// </summary>
        public void RemoveAllCertificates()
        {
            // The list is taken before opening the write handle, because Certificates opens and
            // closes its own store instance.
            ReadOnlyCollection<X509Certificate2> certificates = this.Certificates;
            X509Store store = this.Store;
            try
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 c in certificates)
                {
                    // Removal goes by the copied certificate, which refers to the same certificate
                    // as the store entry.
                    store.Remove(c);
                }
            }
            finally
            {
                store.Close();
            }
        }
    }
}
