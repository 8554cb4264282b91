/*
 * Adds typed get/set extension methods on Resource for four MPS behaviours. Each getter fetches
 * the object stored under an MPSBehaviorName key through getBehavior and casts it to that
 * behaviour's interface. Each setter stores the object under the same key through setBehavior. No
 * state is kept here; the behaviours live on the resource.
 */
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core;
using com.obrotro.wing;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace InternalAPI.MPSSourceApi
{
    public static class MPSBehaviourExtensions
    {
        public static MPSLaunch GetLaunch(this Resource resource)
        {
            // This is an explicit cast, so a stored object of another type throws
            // InvalidCastException, while a null result passes through as null.
            return (MPSLaunch)resource.getBehavior(MPSBehaviorName.LAUNCH);
        }

        public static void SetLaunch(this Resource resource, MPSLaunch value)
        {
            resource.setBehavior(MPSBehaviorName.LAUNCH, value);
        }

        public static MPSSessionControl GetSessionControl(this Resource resource)
        {
            return (MPSSessionControl)resource.getBehavior(MPSBehaviorName.SESSION_CONTROL);
        }

        public static void SetSessionControl(this Resource resource, MPSSessionControl value)
        {
            resource.setBehavior(MPSBehaviorName.SESSION_CONTROL, value);
        }

        public static MPSDesktopControl GetDesktopControl(this Resource resource)
        {
            return (MPSDesktopControl)resource.getBehavior(MPSBehaviorName.DESKTOP_CONTROL);
        }

        public static void SetDesktopControl(this Resource resource, MPSDesktopControl value)
        {
            resource.setBehavior(MPSBehaviorName.DESKTOP_CONTROL, value);
        }

        public static IMPSResourceWorkflow GetWorkflow(this Resource resource)
        {
            // The same cast rule as GetLaunch applies here, with the workflow interface as the
            // target type.
            return (IMPSResourceWorkflow)resource.getBehavior(MPSBehaviorName.WORKFLOW);
        }

        public static void SetWorkflow(this Resource resource, IMPSResourceWorkflow value)
        {
            resource.setBehavior(MPSBehaviorName.WORKFLOW, value);
        }
    }
}
