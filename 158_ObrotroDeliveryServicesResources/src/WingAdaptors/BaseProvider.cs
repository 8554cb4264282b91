/*
 * Abstract IProvider base whose Dispose does nothing; subclasses supply findResources and
 * ComponentDescription and override Dispose when they need cleanup.
 */
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public abstract class BaseProvider : IProvider
    {
        public abstract QueryResult findResources(Query query, Context env);
        public abstract string ComponentDescription { get; }
        
        public virtual void Dispose()
        {
        }
    }
}
