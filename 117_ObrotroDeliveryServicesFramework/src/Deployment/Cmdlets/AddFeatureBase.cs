using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.Deployment.Cmdlets
{
    /// <summary>
    /// Base of the cmdlets that add a feature instance. The new instance records the cmdlet, its
    /// snap-in, its tenant and the parameters it was given, so that it can be made again elsewhere.
    /// </summary>
    public abstract class AddFeatureBase : DSCmdletBase
    {
        /// <summary>
        /// Creates and deploys an instance of the class under the parent (null for a top level one).
        /// </summary>
        protected virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parentInstance, Dictionary<string, string> data)
        {
            return CreateInstance(featureClass, parentInstance, data, new Dictionary<string, string>());
        }

        /// <summary>
        /// Creates and deploys an instance of the class with the given read-only data as well.
        /// </summary>
        protected IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parentInstance, Dictionary<string, string> data, Dictionary<string, string> readOnlyData)
        {
            Dictionary<string, string> parameters = GetParameterData();

            var readOnly = new Dictionary<string, string>(readOnlyData ?? new Dictionary<string, string>());
            readOnly[FrameworkControllerBase.ReadOnlyDataCmdletKey] = MyInvocation.MyCommand.Name;
            readOnly[FrameworkControllerBase.ReadOnlyDataSnapinKey] = featureClass.PowerShellSnapin;
            string tenantId;
            readOnly[FrameworkControllerBase.ReadOnlyDataTenantIdKey] = parameters.TryGetValue(FrameworkControllerBase.ParameterDataTenantIdKey, out tenantId)
                ? tenantId
                : FrameworkTenant.DefaultTenantId.ToString();

            var properties = new InstanceProperties(data ?? new Dictionary<string, string>(),
                new ReadOnlyDictionary<string, string>(readOnly), new ReadOnlyDictionary<string, string>(parameters));
            return DSRegistry.GetRegistry().FrameworkController.CreateInstance(featureClass, parentInstance, properties);
        }

        /// <summary>
        /// The parameters bound to this run as text; a parent instance is recorded by its id.
        /// </summary>
        private Dictionary<string, string> GetParameterData()
        {
            var parameters = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> parameter in MyInvocation.BoundParameters)
            {
                PropertyInfo property = GetType().GetProperty(parameter.Key);
                var parentInstanceId = property == null ? null : property.GetCustomAttributes(typeof(ParentInstanceIdAttribute), true).OfType<ParentInstanceIdAttribute>().FirstOrDefault();
                var instance = parameter.Value as IFeatureInstance;
                if (parentInstanceId != null && instance != null)
                {
                    parameters[parentInstanceId.ParameterName] = instance.Id.ToString();
                }
                else
                {
                    parameters[parameter.Key] = parameter.Value == null ? null : string.Format(CultureInfo.InvariantCulture, "{0}", parameter.Value);
                }
            }
            return parameters;
        }
    }
}
