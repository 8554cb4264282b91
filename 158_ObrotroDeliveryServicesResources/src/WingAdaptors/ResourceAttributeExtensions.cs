using System.Collections.Generic;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class ResourceAttributeExtensions
    {
        #region Extended Client Types

        /// <summary>
        /// Gets the extended client types that are allowed to access this resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public static string[] GetExtendedClientTypes(this Resource resource)
        {
            // Attribute names must match the ones the engine writes; getter and setter share the
            // same key.
            return resource.GetAttributeValues<string>("Obrotro.MPS.AccessClientExtended");
        }

        /// <summary>
        /// Sets the extended client types that are allowed to access this resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="value">The value.</param>
        public static void SetExtendedClientTypes(this Resource resource, IEnumerable<string> value)
        {
            resource.SetAttributeValues<string>("Obrotro.MPS.AccessClientExtended", value);
        }

        #endregion

        #region ImageThumbprint
        
        /// <summary>A thumbprint which when combined with some icon representation attributes can uniquely identify an
        /// icon within Store front.</summary>
        public static string GetImageThumbprint(this Resource resource)
        {
            // Null when the resource has no icon hash attribute.
            return resource.GetAttributeValue<string>("Obrotro.FullIconHash.Hmac", null);
        }

        /// <summary>
        /// <see cref="GetImageThumbprint"/>
        /// </summary>
        public static void SetImageThumbprint(this Resource resource, string value)
        {
            resource.SetAttributeValue<string>("Obrotro.FullIconHash.Hmac", value);
        }

        #endregion

        #region DesktopHostname

        /// <summary>
        /// Gets the desktop hostname, the IP Address, DNS name, or UNC machine name of the desktop machine.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public static string GetDesktopHostname(this Resource resource)
        {
            // Null when the attribute is absent.
            return resource.GetAttributeValue<string>("Obrotro.MPS.DesktopHostName",null);
        }

        /// <summary>
        /// Sets the desktop hostname, the IP Address, DNS name, or UNC machine name of the desktop machine.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="value">The value.</param>
        public static void SetDesktopHostname(this Resource resource, string value)
        {
            resource.SetAttributeValue<string>("Obrotro.MPS.DesktopHostName", value);
        }

        #endregion

        #region DesktopAssignmentType

        /// <summary>
        /// Gets the desktop assignment type of the agent or DaaS resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public static DesktopAssignmentType GetDesktopAssignmentType(this Resource resource)
        {
            // The default passed is null, so a missing attribute yields null rather than a
            // specific assignment type.
            return resource.GetAttributeValue<DesktopAssignmentType>("Obrotro.MPS.DesktopAssignmentType", null);
        }

        /// <summary>
        /// Sets the desktop assignment type of the agent or DaaS resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="value">The value.</param>
        public static void SetDesktopAssignmentType(this Resource resource, DesktopAssignmentType value)
        {
            resource.SetAttributeValue<DesktopAssignmentType>("Obrotro.MPS.DesktopAssignmentType", value);
        }

        #endregion
    }
}
