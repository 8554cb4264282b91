/*
 * A cloneable UrlTypeDto. Both the typed Clone and the ICloneable Clone build a new instance that
 * copies only Url.
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public class SubscriptionActionsDto : UrlTypeDto, ICloneable
    {
        public SubscriptionActionsDto Clone()
        {
            return new SubscriptionActionsDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new SubscriptionActionsDto { Url = Url };
        }
    }
}
