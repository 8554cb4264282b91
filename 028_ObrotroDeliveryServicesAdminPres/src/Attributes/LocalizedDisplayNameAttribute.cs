/*
 * Supplies a display name from a resource lookup, handing the result to the base
 * DisplayNameAttribute. It also carries a display order, which is -1 when none is given.
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;

namespace Obrotro.DeliveryServices.Admin.Presentation.Attributes
{
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(Type resourceManagerProvider, string resourceKey) : this(resourceManagerProvider, resourceKey, DefaultDisplayOrder)
        {
        }

        /// <summary>
        /// The lookup runs inside the base-constructor call, so the name is fixed when the
        /// attribute instance is created.
        /// </summary>
        public LocalizedDisplayNameAttribute(Type resourceManagerProvider, string resourceKey, int order) : base(ResourceHelper.LookupResource(resourceManagerProvider, resourceKey))
        {
            DisplayOrder = order;
        }

        public int DisplayOrder { get; private set; }

        /// <summary>
        /// Marks an attribute built without an explicit order.
        /// </summary>
        public const int DefaultDisplayOrder = -1;
    }
}
