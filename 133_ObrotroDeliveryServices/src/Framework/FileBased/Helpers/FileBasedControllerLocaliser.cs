/*
 * Builds error messages about a feature instance from localized format strings, filling the
 * placeholders with the instance's Id, ClassType, TenantId or Parent. Each method throws
 * ArgumentNullException for a null instance. If the resource string is null or empty, it returns
 * fixed key-like text instead, so a non-empty message is always returned.
 */
using System;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using System.Resources;

namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    public static class FileBasedControllerLocaliser
    {
        public static string BadClassTypeInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            string rv = Resources.BadClassTypeInInstance;

            return string.IsNullOrEmpty(rv)
                    ? "BadClassTypeInInstance"
                    : string.Format(rv, featureInstance.Id, featureInstance.ClassType);
        }

        public static string InvalidTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            string rv = Resources.InvalidTenantIdInInstance;

            return string.IsNullOrEmpty(rv)
                    ? "InvalidTenantIdInInstance"
                    : string.Format(rv, featureInstance.Id, featureInstance.TenantId);
        }

        public static string NoTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            string rv = Resources.InstanceNotOwnedError;

            // The fallback text "InstanceNotOwned" is not the resource name, and the format fills
            // only the Id.
            return string.IsNullOrEmpty(rv)
                    ? "InstanceNotOwned"
                    : string.Format(rv, featureInstance.Id);
        }

        public static string MissingParentInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            string rv = Resources.MissingParentInInstance;

            return string.IsNullOrEmpty(rv)
                    ? "MissingParentInInstance"
                    : string.Format(rv, featureInstance.Parent, featureInstance.Id);
        }
    }
}
