/*
 * Validates peer resolver requests (register, unregister, refresh, update and resolve) and maps
 * them onto an IRegistrationStore obtained from ServiceLocation. Registration creates an entry
 * with a fresh Guid that expires at UtcNow plus the requested duration. Refresh and update
 * recompute expiry from the current time. Update falls back to a new registration when the id is
 * empty, the mesh is unknown, or the entry is missing or invalid. Resolve returns every address of
 * a mesh, or a random distinct sample capped at MaxAddresses. Invalid input is traced and then
 * rejected with ArgumentNullException or ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration
{
    public class Registrar
    {
        /// <summary>
        /// One tracer shared by all instances; later methods reach the same PRSTracer.Tracer either
        /// through this field or directly.
        /// </summary>
        static readonly Tracer Tracer = PRSTracer.Tracer;

        IRegistrationStore RegistrationStore { get; set; }

        public Registrar()
        {
            // IRegistrationStore must already be registered with ServiceLocation when a Registrar
            // is constructed; it is looked up once per instance.
            RegistrationStore = ServiceLocation.GetInstance<IRegistrationStore>();
        }

        //
        // Add and initialize a newly registered PRS client
        //
        public RegisterResponseInfo AddRegistration(RegisterInfo registerInfo, TimeSpan duration)
        {
            Tracer.WriteVerbose("Add Registration");

            if (registerInfo == null)
            {
                Tracer.WriteError("[ReplicatedRegistrationStore.AddRegistration] The RegisterInfo object was empty, throw exception...");
                throw new ArgumentNullException("registerInfo");
            }
            // Only the body and mesh id are checked; ClientId and NodeAddress go into the entry
            // unvalidated.
            if (!registerInfo.HasBody() || string.IsNullOrEmpty(registerInfo.MeshId))
            {
                Tracer.WriteError("[ReplicatedRegistrationStore.AddRegistration] The RegisterInfo object was invalid, throw exception...");
                throw new ArgumentOutOfRangeException("registerInfo");
            }

            // Every call gets a new Guid, so registering the same client twice yields two separate
            // entries. For example, a duration of 5 minutes gives Expires equal to UtcNow plus 5
            // minutes.
            var entry = new RegistrationEntry
                        {
                            Address = registerInfo.NodeAddress,
                            Id = Guid.NewGuid(),
                            ClientId = registerInfo.ClientId,
                            MeshId = registerInfo.MeshId,
                            Expires = DateTime.UtcNow + duration,
                            State = RegistrationEntry.RegistrationState.Registered
                        };
            RegistrationStore.StoreRegistrationEntry(entry);

            // The response echoes the requested duration, not a remaining time derived from
            // Expires.
            return new RegisterResponseInfo(entry.Id, duration);
        }

        //
        // Remove a PRS client registration and update the replication store
        //
        public void RemoveRegistration(UnregisterInfo unregisterInfo)
        {
            Tracer.WriteVerbose("Remove Registration");

            if (unregisterInfo == null)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.RemoveRegistration] The UnregisterInfo object was empty, throw exception...");
                throw new ArgumentNullException("unregisterInfo");
            }
            // An empty RegistrationId is rejected here, whereas UpdateRegistration treats it as a
            // request to add.
            if (!unregisterInfo.HasBody()
                || string.IsNullOrEmpty(unregisterInfo.MeshId)
                || unregisterInfo.RegistrationId == Guid.Empty)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.RemoveRegistration] The UnregisterInfo object was invalid, throw exception...");
                throw new ArgumentOutOfRangeException("unregisterInfo");
            }
            
            // Nothing checks whether the registration exists before the delete; an unknown id is
            // handled entirely by the store.
            RegistrationStore.DeleteRegistration(unregisterInfo.MeshId, unregisterInfo.RegistrationId);
        }

        //
        // Refresh a PRS client registration and update the replication store
        //
        public RefreshResponseInfo RefreshRegistration(RefreshInfo refreshInfo, TimeSpan duration)
        {
            Tracer.WriteVerbose("Refresh Registration");

            if (refreshInfo == null)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.RefreshRegistration] The RefreshInfo object was empty, throw exception...");
                throw new ArgumentNullException("refreshInfo");
            }
            if (!refreshInfo.HasBody()
                || string.IsNullOrEmpty(refreshInfo.MeshId)
                || refreshInfo.RegistrationId == Guid.Empty)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.RefreshRegistration] The RefreshInfo object was invalid, throw exception...");
                throw new ArgumentOutOfRangeException("refreshInfo");
            }

            var entry = RegistrationStore.GetRegistrationEntry(refreshInfo.MeshId, refreshInfo.RegistrationId);

            // A deleted entry counts as not found. The caller gets RegistrationNotFound as a
            // result value rather than an exception.
            if (entry == null || entry.IsDeleted)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.RefreshRegistration] No registration entry found with Id: {0}, return RegistrationNotFound.", refreshInfo.RegistrationId);
                return new RefreshResponseInfo(duration, RefreshResult.RegistrationNotFound);
            }

            // The new expiry counts from now, not from the old Expires. An entry due to expire in
            // 1 minute, refreshed with a 10-minute duration, now expires 10 minutes from now.
            RegistrationStore.RefreshRegistration(refreshInfo.MeshId, refreshInfo.RegistrationId, DateTime.UtcNow + duration);
            return new RefreshResponseInfo(duration, RefreshResult.Success);
        }

        //
        // Update a PRS registration and update the replication store
        //
        public RegisterResponseInfo UpdateRegistration(UpdateInfo updateInfo, TimeSpan duration)
        {
            Tracer.WriteVerbose("Refresh Registration");

            if (updateInfo == null)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.UpdateRegistration] The UpdateInfo object was empty, throw exception...");
                throw new ArgumentNullException("updateInfo");
            }
            // Unlike AddRegistration, a null NodeAddress is rejected here.
            if (!updateInfo.HasBody()
                || string.IsNullOrEmpty(updateInfo.MeshId)
                || updateInfo.NodeAddress == null)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.UpdateRegistration] The UpdateInfo object was invalid, throw exception...");
                throw new ArgumentOutOfRangeException("updateInfo");
            }

            // An empty id means no prior registration, so AddRegistration assigns a new Guid and
            // that Guid is what the caller gets back.
            if (updateInfo.RegistrationId == Guid.Empty)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.UpdateRegistration] Registration Id is empty, add a new registration...");
                return AddRegistration(new RegisterInfo(updateInfo.ClientId, updateInfo.MeshId, updateInfo.NodeAddress), duration);
            }

            // An unknown mesh also leads to a new registration; the id sent in the request is
            // discarded.
            if (!RegistrationStore.MeshExists(updateInfo.MeshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.UpdateRegistration] No mesh found with Id: {0}, add a new registration...", updateInfo.MeshId);
                
                return AddRegistration(new RegisterInfo(updateInfo.ClientId, updateInfo.MeshId, updateInfo.NodeAddress), duration);
            }

            var entry = RegistrationStore.GetRegistrationEntry(updateInfo.MeshId, updateInfo.RegistrationId);
            // Checks IsValid, where RefreshRegistration checks IsDeleted. An entry that exists but
            // is not valid is replaced by a new registration with a new id.
            if (entry == null || !entry.IsValid)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.UpdateRegistration] No registration entry found with Id: {0}, add a new registration...", updateInfo.RegistrationId);
                return AddRegistration(new RegisterInfo(updateInfo.ClientId, updateInfo.MeshId, updateInfo.NodeAddress), duration);
            }

            // Built from scratch rather than modifying the stored entry. State is not assigned
            // here, unlike in AddRegistration.
            entry = new RegistrationEntry
                    {
                        Address = updateInfo.NodeAddress,
                        Id = updateInfo.RegistrationId,
                        ClientId = updateInfo.ClientId,
                        MeshId = updateInfo.MeshId,
                        Expires = DateTime.UtcNow + duration,
                    };
            RegistrationStore.UpdateRegistrationEntry(entry);
            
            // Returns the id the caller supplied, since the existing registration keeps its
            // identity.
            return new RegisterResponseInfo(updateInfo.RegistrationId, duration);
        }

        //
        // Resolve a number of addresses from the replication store
        //
        public ResolveResponseInfo Resolve(ResolveInfo resolveInfo)
        {
            Tracer.WriteVerbose("Resolve Registration");

            if (resolveInfo == null)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.Resolve] The ResolveInfo object was empty, throw exception...");
                throw new ArgumentNullException("resolveInfo");
            }
            // MeshId is not checked for empty here; MeshExists alone decides what happens next.
            if (!resolveInfo.HasBody())
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.Resolve] The ResolveInfo object was invalid, throw exception...");
                throw new ArgumentOutOfRangeException("resolveInfo");
            }

            // An unknown mesh yields an empty address list rather than an error.
            if (!RegistrationStore.MeshExists(resolveInfo.MeshId))
            {
                //
                // this should not happen, but give a non-existent mesh get a empty response set
                //
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.Resolve] The mesh: {0} was not found, return no resolved addresses", resolveInfo.MeshId);
                return new ResolveResponseInfo { Addresses = new List<PeerNodeAddress>() };
            }

            var addresses = RegistrationStore.GetPeerAddresses(resolveInfo.MeshId);
            if (addresses.Count == 0)
            {
                //
                // if we have a mesh, but no addresses return and empty response set
                //
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.Resolve] The mesh: {0} was found, but no valid addresses were found.", resolveInfo.MeshId);
                return new ResolveResponseInfo { Addresses = new List<PeerNodeAddress>() };
            }

            // If Count is at most MaxAddresses, everything is returned. With MaxAddresses 0, any
            // non-empty mesh falls through to sampling, whose loop makes no draws and returns an
            // empty list.
            if (addresses.Count <= resolveInfo.MaxAddresses)
            {
                if (PRSTracer.Tracer.TraceVerbose)
                {
                    PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Resolve] All resolved addresses returned:");
                    foreach (var addr in addresses)
                        PRSTracer.Tracer.WriteVerbose("\t{0}", addr.EndpointAddress);
                }
                //
                // we have fewer registrations than MaxAddressesRequested, so just return everything...
                //
                return new ResolveResponseInfo { Addresses = addresses };
            }

            //
            // we have not been sent MaxAddresses, or we have so many registrations that we need to do something more to reduce the amount returned
            //
            PRSTracer.Tracer.WriteVerbose(string.Format("[ReplicatedRegistrationStore.Resolve] {0} addresses found, maximum is {1}", addresses.Count, resolveInfo.MaxAddresses));

            // A negative MaxAddresses reaches this capacity argument, and the List constructor
            // throws ArgumentOutOfRangeException.
            var returnedRegistrations = new List<PeerNodeAddress>(resolveInfo.MaxAddresses);
            // Sampling is with replacement, and repeated picks are skipped, so at most
            // 2*MaxAddresses draws are made; the result may hold fewer than MaxAddresses. Example:
            // 10 addresses, MaxAddresses 3, draws 4, 4, 7, 1 give three distinct picks after four
            // draws, and the loop stops.
            for (var i = 0; (i < (2*resolveInfo.MaxAddresses)) && (returnedRegistrations.Count < resolveInfo.MaxAddresses); i++)
            {
                //
                // select 2 * MaxAddresses and keep MaxAddresses...
                //
                var index = RandomNumberGenerator.Next(0, addresses.Count);
                var addr = addresses[index];
                // An address already picked is not added a second time, so the same address can
                // never appear twice in the response.
                if (!returnedRegistrations.Contains(addr))
                    returnedRegistrations.Add(addr);
            }
            
            if (PRSTracer.Tracer.TraceVerbose)
            {
                PRSTracer.Tracer.WriteError("[ReplicatedRegistrationStore.Resolve] > MaxAddresses resolved, returning random selection:");
                foreach (var addr in returnedRegistrations)
                    PRSTracer.Tracer.WriteVerbose("\t{0}", addr.EndpointAddress);
            }
            // The result order is the random draw order, not the store's order.
            return new ResolveResponseInfo { Addresses = returnedRegistrations };
        }
    }
}
