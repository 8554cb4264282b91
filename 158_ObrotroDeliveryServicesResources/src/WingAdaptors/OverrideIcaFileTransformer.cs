/*
 * Wraps the launch of each resource from the source provider in an OverrideIcaFileLaunch; no
 * resource is ever filtered out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class OverrideIcaFileTransformer : BaseTransformer
    {
        private readonly Func<Dictionary<object,object>,Context,AppLaunchParams, ICAFile> overrideFileAccessor;

        public OverrideIcaFileTransformer(Func<Dictionary<object,object>,Context,AppLaunchParams, ICAFile> overrideFileAccessor, IProvider source) : base(source)
        {
            this.overrideFileAccessor = overrideFileAccessor;
        }

        protected override bool TransformAndFilterResource(Resource resource)
        {
            if (overrideFileAccessor != null)
            {
                MPSLaunch currentLaunch = resource.GetLaunch();
                if (currentLaunch != null)
                {
                    // The app id is the text after the last dot of the resource id, so
                    // "Farm1.Notepad" gives "Notepad"; an id without dots is used whole.
                    string appId = resource.GetId().Split('.').Last();

                    OverrideIcaFileLaunch newLaunch = new OverrideIcaFileLaunch(overrideFileAccessor,appId,currentLaunch);

                    resource.SetLaunch(newLaunch);
                }
            }
            // Returning true keeps every resource, including those left unchanged because there is
            // no accessor or no launch.
            return true;
        }
    }
}
