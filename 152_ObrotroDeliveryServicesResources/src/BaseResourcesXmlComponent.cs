/*
 * Supplies fixed tables that map the XML elements and the one attribute of a resource in the 2-0
 * resources namespace to the keyed properties of the resource DTOs. Each entry is paired with the
 * handler that converts its value. Element names and property names both come from
 * BaseResourceDtoExtensions, and each entry uses the same string for ElementName and PropertyName,
 * so an entry and the typed accessor for that field share one key. The attribute table links the
 * enumeration attribute from BaseResourcesAttributeExtensions to EnumValueAttributeHandler. Both
 * tables are built once when the type is first used and are handed out through the IXmlComponent
 * methods.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;


namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The class has no instance fields, so every instance returns the same two static lists. A new
    /// resource field needs three things: a name in BaseResourceDtoExtensions, a get and set pair
    /// there, and an entry here whose handler matches the getter's cast type. Each of the thirty
    /// get and set pairs currently has exactly one matching entry in the element table.
    /// </summary>
    public class BaseResourcesXmlComponent : IXmlComponent
    {
        /// <summary>
        /// This table has thirty entries, all in one namespace string. The handler follows the
        /// accessor type. Strings use StringValueHandler and bool? values use BoolValueHandler,
        /// both configured through initializers. Single DTOs use DtoValueHandler&lt;T&gt;. String
        /// lists use StringsXmlValueHandler with an item name (clienttypes/clienttype,
        /// keywords/keyword). DTO lists use DtosXmlValueHandler&lt;T&gt; (properties/property,
        /// playsfiletypes/filetype). Images uses ImageDtoValueHandler with image items. The generic
        /// and image handlers take the namespace first, then the element name, then any item name.
        /// The handler objects are created once and shared by every caller.
        /// </summary>
        private static readonly List<ElementHandlerInfo> ElementHandlers = new List<ElementHandlerInfo>()
        {
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.IdElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.IdElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.IdElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.LinkElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.LinkElement, ValueHandler = new DtoValueHandler<LinkDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LinkElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.TitleElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.TitleElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.TitleElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.SummaryElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.SummaryElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.SummaryElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.PathElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.PathElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.PathElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources" }  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ContentLocationElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ContentLocationElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.ContentLocationElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ResourceTypeElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ResourceTypeElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.ResourceTypeElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ClientTypesElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ClientTypesElement, ValueHandler = new StringsXmlValueHandler{ ElementName = BaseResourceDtoExtensions.ClientTypesElement, ItemElementName = BaseResourceDtoExtensions.ClientTypeItemElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.RadeElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.RadeElement, ValueHandler = new DtoValueHandler<RadeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.RadeElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.KeywordsElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.KeywordsElement, ValueHandler = new StringsXmlValueHandler{ ElementName = BaseResourceDtoExtensions.KeywordsElement, ItemElementName = BaseResourceDtoExtensions.KeywordItemElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.PropertiesElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.PropertiesElement, ValueHandler = new DtosXmlValueHandler<PropertyDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.PropertiesElement, BaseResourceDtoExtensions.PropertyItemElement)  },
            
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ImagesElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ImagesElement, ValueHandler = new ImageDtoValueHandler("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.ImagesElement, BaseResourceDtoExtensions.ImageItemElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.PlaysFileTypesElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.PlaysFileTypesElement, ValueHandler = new DtosXmlValueHandler<FileTypeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.PlaysFileTypesElement, BaseResourceDtoExtensions.FileTypeElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.EnabledElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.EnabledElement, ValueHandler = new BoolValueHandler{ ElementName = BaseResourceDtoExtensions.EnabledElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.LaunchIcaElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.LaunchIcaElement, ValueHandler = new DtoValueHandler<LaunchIcaDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LaunchIcaElement) },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.LaunchRadeElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.LaunchRadeElement, ValueHandler = new DtoValueHandler<LaunchRadeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LaunchRadeElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ImageElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ImageElement, ValueHandler = new DtoValueHandler<ImageDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.ImageElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.IconElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.IconElement, ValueHandler = new DtoValueHandler<IconDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.IconElement) },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.MachinePowerOffElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.MachinePowerOffElement, ValueHandler = new DtoValueHandler<MachinePowerOffDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.MachinePowerOffElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.FeaturedElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.FeaturedElement, ValueHandler = new BoolValueHandler{ ElementName = BaseResourceDtoExtensions.FeaturedElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.WorkflowEnabledElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.WorkflowEnabledElement, ValueHandler = new BoolValueHandler{ ElementName = BaseResourceDtoExtensions.WorkflowEnabledElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources" } },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement, ValueHandler = new BoolValueHandler{ ElementName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.ImageHashItemElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.ImageHashItemElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.ImageHashItemElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources" } },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.AccessOneTimeTicketElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.AccessOneTimeTicketElement, ValueHandler = new DtoValueHandler<AccessOneTimeTicketDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.AccessOneTimeTicketElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.FollowMeDataAccessElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.FollowMeDataAccessElement, ValueHandler = new DtoValueHandler<FollowMeDataAccessDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.FollowMeDataAccessElement) },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.DesktopInfoElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.DesktopInfoElement, ValueHandler = new DtoValueHandler<DesktopInfoDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.DesktopInfoElement) },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.AssignDesktopElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.AssignDesktopElement, ValueHandler = new DtoValueHandler<AssignDesktopDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.AssignDesktopElement)  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.AggregatedResourceElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.AggregatedResourceElement, ValueHandler = new BoolValueHandler{ ElementName = BaseResourceDtoExtensions.AggregatedResourceElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.PublisherResourceIdElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.PublisherResourceIdElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.PublisherResourceIdElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
            new ElementHandlerInfo{ ElementName = BaseResourceDtoExtensions.PublisherNameElement, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourceDtoExtensions.PublisherNameElement, ValueHandler = new StringValueHandler{ ElementName = BaseResourceDtoExtensions.PublisherNameElement, Namespace = "http://obrotro.com/delivery-services/2-0/resources"}  },
        };

        /// <summary>
        /// Only one attribute is mapped: the enumeration attribute, which is also used by
        /// GetEnumerationResultType and SetEnumerationResultType. EnumValueAttributeHandler writes
        /// the member name lower-cased through Enum.GetName and parses it back with Enum.Parse
        /// while ignoring case. A member named Abc would therefore be written as abc, and it reads
        /// back from abc or ABC. Text that matches no member makes Enum.Parse throw
        /// ArgumentException. Unlike the element handlers, this handler is given only the enum
        /// type, with no name or namespace.
        /// </summary>
        private static readonly List<AttributeHandlerInfo> AttributeHandlers = new List<AttributeHandlerInfo>()
        {
            new AttributeHandlerInfo{ AttributeName = BaseResourcesAttributeExtensions.EnumerationAttribute, NameSpace = "http://obrotro.com/delivery-services/2-0/resources", PropertyName = BaseResourcesAttributeExtensions.EnumerationAttribute, ValueHandler = new EnumValueAttributeHandler(typeof(EnumerationResultTypeDto))  }
        };

        /// <summary>
        /// Returns the shared static list itself, not a copy. An entry added or removed by any
        /// caller therefore changes the table for every instance and every later call. The readonly
        /// modifier fixes only the field, not the contents of the list.
        /// </summary>
        public List<ElementHandlerInfo> GetElementHandlers()
        {
            return ElementHandlers;
        }

        /// <summary>
        /// Shares in the same way as GetElementHandlers: the single-entry attribute list is
        /// returned by reference. It is already filled when this runs, because static field
        /// initializers complete before an instance of the type can be created.
        /// </summary>
        public List<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return AttributeHandlers;
        }
    }
}
