/*
 * Blanks out the resource attributes that the caller's groups do not allow. The allowed set is the
 * union of the attributes of every named group that is registered, plus the id element. Registered
 * groups are read once from service location and cached for the life of the manager. No names, or
 * the name "all", means no filtering at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public class GroupManager
    {
        /// <summary>
        /// Compared after lowercasing, so "ALL" or "All" also turns filtering off.
        /// </summary>
        public static readonly string All = @"all";

        private readonly object lockObject = new object();

        private readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Null until first use; after that it is never rebuilt, so groups registered later are not
        /// seen.
        /// </summary>
        private Dictionary<string, HashSet<string>> registeredGroups = null;

        public void FilterOutResourceAttributes( ResourceDto resourceDto, IEnumerable<string> groupNames )
        {
            var propertiesToKeep = GetAllowedAttributesSet( groupNames );

            if( propertiesToKeep == null )
            {
                return;
            }

            // Keys are copied with ToArray before writing, so the loop does not enumerate the
            // collection it assigns into. Disallowed keys are set to null, not removed.
            foreach( var prop in resourceDto.Keys.Where( prop => !propertiesToKeep.Contains( prop ) ).ToArray() )
            {
                resourceDto[prop] = null;
            }
        }

        private HashSet<string> GetAllowedAttributesSet( IEnumerable<string> rawGroupNames )
        {
            // A null or empty list returns null, which the caller treats as keep everything.
            if( rawGroupNames.IsNullOrEmpty() )
            {
                return null;
            }

            var groupNames = rawGroupNames.Select( g => g.ToLowerInvariant() );

            if( groupNames.Contains( All ) )
            {
                return null;
            }

            var allGroups = GetRegisteredGroups();

            var result = new HashSet<string>();

            foreach( var name in groupNames )
            {
                var attributes = allGroups.GetOrDefault( name );

                // Unknown names are traced and skipped. Example: with "basic" registered as {a,
                // b}, the names ["Basic", "foo"] give {a, b, id}.
                if( attributes == null )
                {
                    Tracer.WriteVerbose( @"unrecognized group name: {0}", name );
                    continue;
                }

                result.UnionWith( attributes );
            }

            // Added after the loop, so even a list made only of unknown names still keeps the id.
            result.Add( BaseResourceDtoExtensions.IdElement );

            return result;
        }

        private Dictionary<string, HashSet<string>> GetRegisteredGroups()
        {
            // Checked outside and again inside the lock, so the dictionary is built only once when
            // threads race, and later calls take no lock.
            if( registeredGroups == null )
            {
                lock( lockObject )
                {
                    if( registeredGroups == null )
                    {
                        var groups = ServiceLocation.GetAllInstances<IAttributeGroup>();

                        // Names are lowercased as keys; two groups whose names differ only by case
                        // make ToDictionary throw.
                        registeredGroups = groups.ToDictionary( p => p.Name.ToLowerInvariant(),
                                                                p => new HashSet<string>( p.Attributes ) );
                    }
                }
            }

            return registeredGroups;
        }
    }
}
