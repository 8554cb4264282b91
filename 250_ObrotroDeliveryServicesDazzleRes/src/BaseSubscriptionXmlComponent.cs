/*
 * Describes how the subscription fields of a resource map to XML in the subscriptions namespace.
 * GetElementHandlers gives seven child elements and GetAttributeHandlers gives one attribute. Each
 * entry pairs an XML name with a property name and a value handler for its content. Each property
 * name is the same string that SubscriptionExtensions or SubscriptionAttributeExtensions uses as
 * its storage key, so renaming one of those constants changes both the XML name and the key.
 * Structured values use DtoValueHandler, plain text uses StringValueHandler, and the attribute
 * uses an enum handler.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Holds no state. Each call of either method builds and returns a new list, so a caller can
    /// change the list it gets without affecting later calls.
    /// </summary>
    public class BaseSubscriptionXmlComponent : IXmlComponent
    {
        /// <summary>
        /// All seven entries use the subscriptions namespace, and each has ElementName equal to
        /// PropertyName. Actions, status and data are handled by DtoValueHandler with their own
        /// type. Id, question URL, reason text and response reason are handled by
        /// StringValueHandler.
        /// </summary>
        public List<ElementHandlerInfo> GetElementHandlers()
        {
            // Each entry gives the namespace and element name twice, once to the entry and once to
            // its handler. When editing an entry, change both places or the two will no longer
            // match.
            return new List<ElementHandlerInfo>
                       { 
                           new ElementHandlerInfo 
                           {
                               // SubscriptionStatusDto is an enum, yet it goes through
                               // DtoValueHandler like the class DTOs. The subscriptionsstatus
                               // attribute instead uses EnumValueAttributeHandler.
                               ElementName = SubscriptionExtensions.SubscriptionActionsElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionActionsElement,
                               ValueHandler = new DtoValueHandler<SubscriptionActionsDto>(Constants.DazzleSubscriptionsNamespace,
                                                               SubscriptionExtensions.SubscriptionActionsElement)
                           },
                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionStatusElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionStatusElement,
                               ValueHandler = new DtoValueHandler<SubscriptionStatusDto>(Constants.DazzleSubscriptionsNamespace,
                                                               SubscriptionExtensions.SubscriptionStatusElement)
                           },
                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionIdElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionIdElement,
                               ValueHandler = new StringValueHandler
                               {
                                   Namespace = Constants.DazzleSubscriptionsNamespace,
                                   ElementName = SubscriptionExtensions.SubscriptionIdElement
                               }
                           },
                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionDataElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionDataElement,
                               ValueHandler = new DtoValueHandler<SubscriptionPropertiesDto>(Constants.DazzleSubscriptionsNamespace,
                                                               SubscriptionExtensions.SubscriptionDataElement)
                           },
                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                               ValueHandler = new StringValueHandler
                               {
                                   Namespace = Constants.DazzleSubscriptionsNamespace,
                                   ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement
                               }
                           },


                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionReasonTextElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionReasonTextElement,
                               ValueHandler = new StringValueHandler
                               {
                                   Namespace = Constants.DazzleSubscriptionsNamespace,
                                   ElementName = SubscriptionExtensions.SubscriptionReasonTextElement                                   
                               }
                           },

                           new ElementHandlerInfo
                           {
                               ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                               NameSpace = Constants.DazzleSubscriptionsNamespace,
                               PropertyName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                               ValueHandler = new StringValueHandler
                               {
                                   Namespace = Constants.DazzleSubscriptionsNamespace,
                                   ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement
                               }
                           },
                          
                           
                       };
        }

        /// <summary>
        /// Gives a single attribute, subscriptionsstatus, whose property name is the key
        /// SubscriptionAttributeExtensions uses in ResourcesDto.Attributes. Its handler is built
        /// for SubscriptionsStatusDto, whose members are numbered from 1.
        /// </summary>
        public List<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return new List<AttributeHandlerInfo> {
                new AttributeHandlerInfo
                {
                    AttributeName = SubscriptionAttributeExtensions.StatusAttribute,
                    PropertyName = SubscriptionAttributeExtensions.StatusAttribute,
                    NameSpace = Constants.DazzleSubscriptionsNamespace,
                    ValueHandler = new EnumValueAttributeHandler(typeof(SubscriptionsStatusDto))
                }};
        }
    }
}
