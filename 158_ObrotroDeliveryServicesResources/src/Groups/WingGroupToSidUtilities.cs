/*
 * Resolves group names to SIDs by asking WING farms for full account information by SAM name.
 * Farms are tried in the static wrapper's order until one answers without an unavailability or I/O
 * exception. That single response is stripped of null entries and turned into a name-to-SID
 * dictionary. When no farm answers, an error is traced and logged, telling apart the case where
 * every failure was unavailability from the case where some farm had an I/O error, and null is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public static class WingGroupToSidUtilities
    {
        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer Tracer = TraceHelper.Tracer;

        public static Dictionary<string, string> FindSidsForNamesUsingWing(IStaticWrapper staticWrapper, IEnumerable<string> groupNames)
        {
            if (groupNames == null)
                return null;

            // Null from this call means no farm answered; the caller gets the same null as for
            // null groupNames.
            var fullAccountInfos = RequestFullAccountInfo(staticWrapper, groupNames);
            
            if (fullAccountInfos == null)
                return null;

            return CreateGroupNameToSidMapping(fullAccountInfos);
        }

        private static IEnumerable<FullAccountInfo> RequestFullAccountInfo(IStaticWrapper staticWrapper, IEnumerable<string> groupNames)
        {
            //When at least one farm provider responds with SourceIOException (and none succeed by returning a valid result),
            //this method will return null.
            //When all farm providers reject the request with SourceUnavailableException,
            //this method will return null.

            Dictionary<AccountInformation, FullAccountInfo> wingFullAccountInfoResponse = null;
            SourceIOException lastFarmException = null;
            // Stays true only while every failure is SourceUnavailableException; one
            // SourceIOException clears it.
            bool everyFailedFarmUnavailable = true;
            // Built once before the loop and reused for every farm attempt.
            var wingRequestFormat = ConvertGroupNamesToWingRequestFormat(groupNames);
            foreach (var farm in staticWrapper.Farms)
            {
                try
                {
                    // Exceptions other than the two caught below are not handled and propagate out
                    // of the method.
                    wingFullAccountInfoResponse = farm.getFullAccountInfo(wingRequestFormat);
                }
                catch (SourceUnavailableException ex)
                {
                    Tracer.WriteInformation("Farm '{0}' unavailable: {1}", farm.Name, ex);
                    lastFarmException = ex;
                    continue;
                }
                catch (SourceIOException ex)
                {
                    Tracer.WriteInformation("Farm '{0}' unable to retrieve group information: {1}", farm.Name, ex);
                    lastFarmException = ex;
                    everyFailedFarmUnavailable = false;
                    continue;
                }

                // The first farm that returns without one of those exceptions ends the search,
                // even if what it returned is null; later farms are not asked.
                break;
            }

            // Also reached when there are no farms at all: everyFailedFarmUnavailable is then
            // still true and lastFarmException is null, so the no-available-farms path logs a null
            // exception.
            if(wingFullAccountInfoResponse == null)
            {
                if (everyFailedFarmUnavailable)
                {
                    Tracer.WriteError("No available farms, last exception: {0}", lastFarmException);
                    ResourcesLogger.LogNoFarmsAvailableError(lastFarmException);
                }
                else
                {
                    Tracer.WriteError("No farm returned a valid result, last exception: {0}", lastFarmException);
                    ResourcesLogger.LogNoFarmsReturnedGroupSidsError(lastFarmException);
                }

                return null;
            }
                
            return ExtractFullAccountInfosFromFullAccountResponse(wingFullAccountInfoResponse);
        }

        private static IEnumerable<FullAccountInfo> ExtractFullAccountInfosFromFullAccountResponse(Dictionary<AccountInformation, FullAccountInfo> wingFullAccountInfoResponse)
        {
            return wingFullAccountInfoResponse.Values.Where(fullAccountInfo => fullAccountInfo != null).ToList();
        }

        private static Dictionary<string, string> CreateGroupNameToSidMapping(IEnumerable<FullAccountInfo> fullAccountInfos)
        {
            var groupNameToSidMappings = new Dictionary<string, string>();

            foreach (var fullAccountInfo in fullAccountInfos)
            {
                // Keys are the SAM names the farm returned, not the requested strings, so
                // FarmGroupFilter finds a group only if these match its configured names under the
                // default dictionary comparison.
                string groupName = fullAccountInfo.getSAM();
                string sid = fullAccountInfo.getSID();
                
                // An entry with an empty name or SID is skipped, and for a repeated name the first
                // SID seen is kept.
                if (!string.IsNullOrEmpty(sid) && !string.IsNullOrEmpty(groupName) && !groupNameToSidMappings.ContainsKey(groupName))
                {
                    groupNameToSidMappings.Add(groupName, sid);
                }
            }

            return groupNameToSidMappings;
        }

        private static IEnumerable<AccountInformation> ConvertGroupNamesToWingRequestFormat(IEnumerable<string> groupNames)
        {
            // Null or empty names are never sent, and ToList fixes the request list so every farm
            // receives the same one.
            return groupNames
                .Where(groupName => !string.IsNullOrEmpty(groupName))
                .Select(groupName => new AccountInformation(groupName, AccountInfoType.SAM))
                .ToList();
        }
    }
}
