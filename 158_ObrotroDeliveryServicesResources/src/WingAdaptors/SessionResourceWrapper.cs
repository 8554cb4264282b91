/*
 * Extends the single-resource wrapper for a session resource. It also records, at construction,
 * the id of the application resource the session was started for and whether that id refers to an
 * aggregated resource.
 */
using com.obrotro.wing.core;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Wraps a session ResourceWrapper
    /// </summary>
    public class SessionResourceWrapper : ResourceWrapper
    {
        private readonly string initialAppResourceId;

        private readonly bool initialAppResourceAggregated;

        /// <summary>
        /// Both session values are read once here, after the base constructor has rejected a null
        /// resource. They are kept in readonly fields, so later reads of the properties do not go
        /// back to the resource.
        /// </summary>
        public SessionResourceWrapper(Resource sessionResource) : base(sessionResource)
        {
            this.initialAppResourceAggregated = sessionResource.GetInitialAppResourceAggregated();
            this.initialAppResourceId = sessionResource.GetInitialAppResourceId();
        }

        public string InitialAppResourceId
        {
            get
            {
                return this.initialAppResourceId;
            }
        }

        public bool InitialAppResourceAggregated
        {
            get
            {
                return this.initialAppResourceAggregated;
            }
        }
    }
}
