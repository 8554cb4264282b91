/*
 * Builds error messages for feature-instance validation failures. Each message comes from a
 * resource format string filled with the instance's identifiers. If the resource is empty, a fixed
 * key name is returned instead.
 */
using System;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;


namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    public static class FileBasedControllerLocaliser
    {
        public static string BadClassTypeInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null) throw new ArgumentNullException("featureInstance");
            string errorStr = Resources.BadClassTypeInInstance;
            // Placeholder {0} takes the instance Id and {1} takes its ClassType.
            return string.IsNullOrEmpty(errorStr) ? "BadClassTypeInInstance" : String.Format(errorStr, featureInstance.Id, featureInstance.ClassType );
        }

        public static string InvalidTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null) throw new ArgumentNullException("featureInstance");
            string errorStr = Resources.InvalidTenantIdInInstance;
            // Placeholder {1} reads TenantId again, which parses the instance's "Tenant" read-only
            // item.
            return string.IsNullOrEmpty(errorStr) ? "InvalidTenantIdInInstance" : String.Format(errorStr, featureInstance.Id, featureInstance.TenantId);
        }

        public static string NoTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null) throw new ArgumentNullException("featureInstance");
            string errorStr = Resources.InstanceNotOwnedError;
            // Only the instance Id is supplied, as placeholder {0}.
            return string.IsNullOrEmpty(errorStr) ? "InstanceNotOwned" : String.Format(errorStr, featureInstance.Id);
        }
        public static string MissingParentInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null) throw new ArgumentNullException("featureInstance" );
            string errorStr = Resources.MissingParentInInstance;
            // The argument order is Parent first and then Id, so {0} is the missing parent and {1}
            // is the instance.
            return string.IsNullOrEmpty(errorStr) ? "MissingParentInInstance" : String.Format(errorStr, featureInstance.Parent, featureInstance.Id);
        }
    }
}
