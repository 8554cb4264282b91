/*
 * Wraps an MPSLaunch so that, before each launch, an ICA file from a supplied accessor is applied
 * to the launch parameters for one application id. The wrapped launch then runs with those
 * modified parameters.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// This class decorates an existing Launch handler and attempts to apply an overridden ICA file to the wing base
    /// ICA file so that the Launch can implement desired customisation of the Ica file.
    /// </summary>
    public class OverrideIcaFileLaunch : MPSLaunch,Behavior
    {
        private readonly string appId;

        private readonly System.Func<Dictionary<object,object>,Context,AppLaunchParams, ICAFile> overrideFileAccessor;
        private readonly MPSLaunch wrappedLaunch;

        public OverrideIcaFileLaunch(System.Func<Dictionary<object,object>,Context,AppLaunchParams, ICAFile> overrideFileAccessor, string appId, MPSLaunch wrappedLaunch)
        {
            if (overrideFileAccessor == null)
            {
                throw new System.ArgumentNullException("overrideFileAccessor");
            }

            if (appId == null)
            {
                throw new System.ArgumentNullException("appId");
            }

            if (wrappedLaunch == null)
            {
                throw new System.ArgumentNullException("wrappedLaunch");
            }

            this.overrideFileAccessor = overrideFileAccessor;
            this.appId = appId;
            this.wrappedLaunch = wrappedLaunch;
        }

        public CommonAppLaunchInfo Launch(Dictionary<object,object> launchParams, Context env, AppLaunchParams appLaunchParams)
        {
            // The accessor receives exactly the arguments of this call; a null result means the
            // launch goes ahead unchanged.
            ICAFile overrideFile = overrideFileAccessor(launchParams,env,appLaunchParams);
            if (overrideFile != null)
            {
                // Modifies the caller's appLaunchParams in place, and must run before the wrapped
                // Launch so that launch sees the override. appLaunchParams is dereferenced only
                // here, when an override exists.
                appLaunchParams.ApplyIcaOverride(overrideFile,appId);
            }
            CommonAppLaunchInfo launchInfo = wrappedLaunch.Launch(launchParams, env, appLaunchParams);
            return launchInfo;
        }
    }
}
