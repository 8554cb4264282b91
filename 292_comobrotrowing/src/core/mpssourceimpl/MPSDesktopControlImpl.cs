/*
 * Powers off or assigns a farm desktop for one resource, turning failed transactions into typed
 * exceptions. Both public methods look up the caller's access token by source name and fail fast
 * if it is absent. They then call the farm facade with the resource's source id and display name,
 * and route any TransactionStatusException through handleTSException. A static table, filled once,
 * maps error ids to desktop-unavailable categories.
 */
namespace com.obrotro.wing.core.mpssourceimpl {
    using Obrotro.DeliveryServices.CoreUtilities;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.wing.types;
    using System;
    using System.Collections.Generic;

    public class MPSDesktopControlImpl : MPSDesktopControl, Behavior {
        /// <summary>
        /// Written only in the static constructor, then only read, so all instances share it
        /// without further setup.
        /// </summary>
        private static readonly Dictionary<string, DesktopUnavailableErrorType> ERROR_TYPE_MAP;

        private readonly MPSSourceImpl mpsSource;
        private readonly Resource resource;

        public MPSDesktopControlImpl(MPSSourceImpl mpsSource, Resource resource) {
            this.mpsSource = mpsSource;
            this.resource = resource;
        }

        #region MPSDesktopControl interface methods

        /// <seealso cref="MPSDesktopControl.powerOff"/>
        public void powerOff(Context env) {
            // Tokens are keyed by the source's name; null means the caller has no token for this
            // source.
            AccessToken accessToken = env.getAccessToken(this.mpsSource.Name);
            if (accessToken == null) {
                throw new AccessTokenRequiredException(
                    "Access token required for power off transaction", this.mpsSource.Name, this.mpsSource, null);
            }
            String idAtSource = this.resource.GetIdAtSource();
            String displayName = this.resource.GetDisplayName();
            try {
                this.mpsSource.FarmFacade.PowerOffDesktop(env, accessToken, idAtSource, displayName);
            }
            catch (TransactionStatusException tse) {
                // handleTSException throws on every path, so no failed power-off returns normally.
                handleTSException(tse, "power off transaction", accessToken);
            }
        }

        /// <seealso cref="MPSDesktopControl.assign"/>
        /// <returns>The desktop hostname to connect to.</returns>
        public String assign(Context env) {
            AccessToken accessToken = env.getAccessToken(this.mpsSource.Name);
            if (accessToken == null) {
                throw new AccessTokenRequiredException(
                    "Access token required for assign desktop transaction", this.mpsSource.Name, this.mpsSource, null);
            }
            String idAtSource = this.resource.GetIdAtSource();
            String displayName = this.resource.GetDisplayName();
            // The null start is needed only for definite assignment, because the compiler cannot
            // see that the catch block always throws.
            String desktopHost = null;
            try
            {
                desktopHost = this.mpsSource.FarmFacade.AssignDesktop(env, accessToken, idAtSource, displayName);
            }
            catch (TransactionStatusException tse) {
                handleTSException(tse, "desktop assignment transaction", accessToken);
            }
            // Reached only when AssignDesktop returned without throwing.
            return desktopHost;
        }

        #endregion //MPSDesktopControl interface methods

        /// <summary>
        /// Checks run from most to least specific: fixed error ids, then the desktop table, then
        /// the access-status converter, then a generic SourceIOException. Every branch throws.
        /// </summary>
        private void handleTSException(TransactionStatusException tse, String operation, AccessToken accessToken) {
            if (tse.ErrorId == "OperationNotPermitted") {
                throw new UnsupportedResourceOperationException(
                    "Resource does not permit this operation", resource.GetId(), tse);
            }
            else if ((tse.ErrorId == "ResourceNotFound") || (tse.ErrorId == "ResourceUnavailable") || (tse.ErrorId == "AccessDeniedToUser")) {
                throw new NoSuchResourceException(
                    "Could not find resource", resource.GetId(), tse);
            }
            DesktopUnavailableException conversionToDe = convertToDesktopException(tse);
            if (conversionToDe != null) {
                throw conversionToDe;
            }
            // A null result means the error is not access-related, so handling falls through to
            // the generic case.
            AccessTokenException conversionToAte = AccessStatusConverter.convertToException(
                tse, "Access token exception in " + operation,
                accessToken, mpsSource.Name, mpsSource, mpsSource);
            if (conversionToAte != null) {
                throw conversionToAte;
            }
            // Catch-all for any error id that no earlier check recognised.
            throw new SourceIOException(tse);
        }

        private static DesktopUnavailableException convertToDesktopException(TransactionStatusException tse) {
            // For example, "NoMachineFoundForUser" yields NO_AVAILABLE_WORKSTATION, while an
            // unlisted id such as "ResourceBusy" yields null.
            DesktopUnavailableErrorType type = ERROR_TYPE_MAP.GetOrDefault(tse.ErrorId);
            // A missing key from GetOrDefault yields null and means the error is not a
            // desktop-availability case.
            if (type != null) {
                return new DesktopUnavailableException(type, tse);
            }
            return null;
        }

        /// <summary>
        /// Runs once, before first use of the class. Two different error ids map to the same
        /// NO_AVAILABLE_WORKSTATION category.
        /// </summary>
        static MPSDesktopControlImpl() {
            ERROR_TYPE_MAP = new Dictionary<string, DesktopUnavailableErrorType>();
            ERROR_TYPE_MAP["NoAvailableWorkstation"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["NoMachineFoundForUser"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["OperationInProgress"] = DesktopUnavailableErrorType.OPERATION_IN_PROGRESS;
            ERROR_TYPE_MAP["WorkstationInMaintenancePowerOff"] = DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE;
        }
    }
}
