/*
 * Gives typed get and set access to the loosely typed, string-keyed contents of a ResourceDto,
 * with one pair of methods per resource field. Each field name is a static string used both as the
 * key passed to the ResourceDto indexer and as the element and property name in the
 * BaseResourcesXmlComponent handler table. That means the element handler and the accessor for a
 * field refer to the same key. Getters cast whatever object the indexer returns to the field's
 * declared type, and setters pass the value through unchanged. The cast type of each getter has to
 * agree with the value handler chosen for the same key in the handler table.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Every method is an extension on ResourceDto, so calls read as resourceDto.GetTitle(). None
    /// of them checks for a null receiver, so a null resourceDto throws NullReferenceException at
    /// the indexer access rather than failing an argument check.
    /// </summary>
    public static class BaseResourceDtoExtensions
    {
        /// <summary>
        /// These names are static readonly fields rather than constants, so they cannot appear in
        /// attribute arguments or switch case labels. They are also read from this class at run
        /// time instead of being copied into calling assemblies. Changing one string renames both
        /// the dictionary key and the XML element at once.
        /// </summary>
        public static readonly string IdElement = "id";
        public static readonly string TitleElement = "title";
        public static readonly string PathElement = "path";
        public static readonly string SummaryElement = "summary";
        public static readonly string LinkElement = "link";
        public static readonly string ResourceTypeElement = "resourcetype";
        public static readonly string ContentLocationElement = "contentlocation";
        public static readonly string ImagesElement = "images";
        /// <summary>
        /// ImageItemElement and ImageElement hold the same string. The item element inside images
        /// and the top-level image element therefore share a name, and GetImage and SetImage use
        /// that same string as their key. Changing only one of the two constants separates them.
        /// </summary>
        public static readonly string ImageItemElement = "image";
        /// <summary>
        /// Despite the item suffix, this is used as a top-level key by GetImageHash and
        /// SetImageHash, and as a top-level element in the handler table.
        /// </summary>
        public static readonly string ImageHashItemElement = "imagehash";
        public static readonly string PlaysFileTypesElement = "playsfiletypes";
        public static readonly string FileTypeElement = "filetype";
        public static readonly string RadeElement = "rade";
        public static readonly string KeywordsElement = "keywords";
        public static readonly string KeywordItemElement = "keyword";
        public static readonly string PropertiesElement = "properties";
        public static readonly string PropertyItemElement = "property";
        public static readonly string ClientTypesElement = "clienttypes";
        public static readonly string ClientTypeItemElement = "clienttype";
        public static readonly string EnabledElement = "enabled";
        public static readonly string LaunchIcaElement = "launchica";
        public static readonly string LaunchRadeElement = "launchrade";
        public static readonly string ImageElement = "image";
        public static readonly string IconElement = "icon";
        public static readonly string MachinePowerOffElement = "machinepoweroff";
        public static readonly string FeaturedElement = "featured";
        public static readonly string WorkflowEnabledElement = "workflowenabled";
        public static readonly string WorkflowWithoutClientInteractionElement = "workflowwithoutclientinteraction";
        public static readonly string AccessOneTimeTicketElement = "accessonetimeticket";
        public static readonly string FollowMeDataAccessElement = "followmedataaccess";
        public static readonly string DesktopInfoElement = "desktopinfo";
        public static readonly string AssignDesktopElement = "assigndesktop";
        public static readonly string AggregatedResourceElement = "aggregatedresource";
        public static readonly string PublisherResourceIdElement = "publisherresourceid";
        public static readonly string PublisherNameElement = "publishername";

        /// <summary>
        /// Every getter follows this pattern: the indexer result is cast straight to the field
        /// type. A null result casts to null for reference types. A stored object of any other type
        /// throws InvalidCastException; for example, a number stored under id makes GetId throw
        /// instead of returning text.
        /// </summary>
        public static string GetId(this ResourceDto resourceDto)
        {
            return (string) resourceDto[IdElement];
        }

        /// <summary>
        /// Every setter follows this pattern: the value goes to the indexer under its key exactly
        /// as given, with no check of its content.
        /// </summary>
        public static void SetId(this ResourceDto resourceDto, string value)
        {
            resourceDto[IdElement] = value;
        }

        public static string GetTitle(this ResourceDto resourceDto)
        {
            return (string)resourceDto[TitleElement];
        }

        public static void SetTitle(this ResourceDto resourceDto, string value)
        {
            resourceDto[TitleElement] = value;
        }

        public static string GetPath(this ResourceDto resourceDto)
        {
            return (string)resourceDto[PathElement];
        }

        public static void SetPath(this ResourceDto resourceDto, string value)
        {
            resourceDto[PathElement] = value;
        }
        
        public static string GetSummary(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SummaryElement];
        }

        public static void SetSummary(this ResourceDto resourceDto, string value)
        {
            resourceDto[SummaryElement] = value;
        }
        
        public static LinkDto GetLink(this ResourceDto resourceDto)
        {
            return (LinkDto)resourceDto[LinkElement];
        }

        public static void SetLink(this ResourceDto resourceDto, LinkDto value)
        {
            resourceDto[LinkElement] = value;
        }

        public static string GetResourceType(this ResourceDto resourceDto)
        {
            return (string)resourceDto[ResourceTypeElement];
        }

        public static void SetResourceType(this ResourceDto resourceDto, string value)
        {
            resourceDto[ResourceTypeElement] = value;
        }

        public static string GetContentLocation(this ResourceDto resourceDto)
        {
            return (string)resourceDto[ContentLocationElement];
        }

        public static void SetContentLocation(this ResourceDto resourceDto, string value)
        {
            resourceDto[ContentLocationElement] = value;
        }

        /// <summary>
        /// List getters cast to the exact closed generic type, so the stored object must be a List
        /// of that element type. A List of another element type, or an array, throws
        /// InvalidCastException even if its items would fit.
        /// </summary>
        public static List<ImageDataDto> GetImages(this ResourceDto resourceDto)
        {
            return (List<ImageDataDto>)resourceDto[ImagesElement];
        }

        public static void SetImages(this ResourceDto resourceDto, List<ImageDataDto> value)
        {
            resourceDto[ImagesElement] = value;
        }

        public static List<FileTypeDto> GetPlaysFileTypes(this ResourceDto resourceDto)
        {
            return (List<FileTypeDto>)resourceDto[PlaysFileTypesElement];
        }

        public static void SetPlaysFileTypes(this ResourceDto resourceDto, List<FileTypeDto> value)
        {
            resourceDto[PlaysFileTypesElement] = value;
        }

        public static RadeDto GetRade(this ResourceDto resourceDto)
        {
            return (RadeDto)resourceDto[RadeElement];
        }

        public static void SetRade(this ResourceDto resourceDto, RadeDto value)
        {
            resourceDto[RadeElement] = value;
        }

        public static List<string> GetKeywords(this ResourceDto resourceDto)
        {
            return (List<string>)resourceDto[KeywordsElement];
        }

        public static void SetKeywords(this ResourceDto resourceDto, List<string> value)
        {
            resourceDto[KeywordsElement] = value;
        }

        public static List<PropertyDto> GetProperties(this ResourceDto resourceDto)
        {
            return (List<PropertyDto>)resourceDto[PropertiesElement];
        }

        public static void SetProperties(this ResourceDto resourceDto, List<PropertyDto> value)
        {
            resourceDto[PropertiesElement] = value;
        }

        public static List<string> GetClientTypes(this ResourceDto resourceDto)
        {
            return (List<string>)resourceDto[ClientTypesElement];
        }

        public static void SetClientTypes(this ResourceDto resourceDto, List<string> value)
        {
            resourceDto[ClientTypesElement] = value;
        }

        /// <summary>
        /// Casting object to bool? unboxes it. A stored boxed true gives true and a stored null
        /// gives null. A boxed value of another type, such as an int 1 or the string "true", throws
        /// InvalidCastException. Null here means no value, which is distinct from false.
        /// </summary>
        public static bool? GetEnabled(this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[EnabledElement];
        }

        /// <summary>
        /// A null bool? boxes to a null reference, so SetEnabled(null) passes null to the indexer
        /// while SetEnabled(false) stores a boxed false. GetEnabled returns these as null and false
        /// respectively.
        /// </summary>
        public static void SetEnabled(this ResourceDto resourceDto, bool? value)
        {
            resourceDto[EnabledElement] = value;
        }

        public static LaunchIcaDto GetLaunchIca(this ResourceDto resourceDto)
        {
            return (LaunchIcaDto)resourceDto[LaunchIcaElement];
        }

        public static void SetLaunchIca(this ResourceDto resourceDto, LaunchIcaDto value)
        {
            resourceDto[LaunchIcaElement] = value;
        }

        public static LaunchRadeDto GetLaunchRade(this ResourceDto resourceDto)
        {
            return (LaunchRadeDto)resourceDto[LaunchRadeElement];
        }

        public static void SetLaunchRade(this ResourceDto resourceDto, LaunchRadeDto value)
        {
            resourceDto[LaunchRadeElement] = value;
        }

        public static ImageDto GetImage(this ResourceDto resourceDto)
        {
            return (ImageDto)resourceDto[ImageElement];
        }

        public static void SetImage(this ResourceDto resourceDto, ImageDto value)
        {
            resourceDto[ImageElement] = value;
        }

        public static IconDto GetIcon(this ResourceDto resourceDto)
        {
            return (IconDto)resourceDto[IconElement];
        }

        public static void SetIcon(this ResourceDto resourceDto, IconDto value)
        {
            resourceDto[IconElement] = value;
        }

        public static MachinePowerOffDto GetMachinePowerOff(this ResourceDto resourceDto)
        {
            return (MachinePowerOffDto)resourceDto[MachinePowerOffElement];
        }

        public static void SetMachinePowerOff(this ResourceDto resourceDto, MachinePowerOffDto value)
        {
            resourceDto[MachinePowerOffElement] = value;
        }



        public static bool? GetFeatured(this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[FeaturedElement];
        }

        public static void SetFeatured(this ResourceDto resourceDto, bool? value)
        {
            resourceDto[FeaturedElement] = value;
        }



        public static bool? GetWorkflowEnabled(this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[WorkflowEnabledElement];
        }

        public static void SetWorkflowEnabled(this ResourceDto resourceDto, bool? value)
        {
            resourceDto[WorkflowEnabledElement] = value;
        }

        /// <summary>
        /// This is a separate key from WorkflowEnabled, so setting one never sets or clears the
        /// other.
        /// </summary>
        public static bool? GetWorkflowWithoutClientInteraction(this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[WorkflowWithoutClientInteractionElement];
        }

        public static void SetWorkflowWithoutClientInteraction(this ResourceDto resourceDto, bool? value)
        {
            resourceDto[WorkflowWithoutClientInteractionElement] = value;
        }



        /// <summary>
        /// Reads the imagehash key as a string. It is stored apart from the images list and the
        /// image DTO, so changing either of those leaves this value as it was.
        /// </summary>
        public static string GetImageHash(this ResourceDto resourceDto)
        {
            return (string)resourceDto[ImageHashItemElement];
        }

        public static void SetImageHash(this ResourceDto resourceDto, string value)
        {
            resourceDto[ImageHashItemElement] = value;
        }



        public static AccessOneTimeTicketDto GetAccessOneTimeTicket(this ResourceDto resourceDto)
        {
            return (AccessOneTimeTicketDto)resourceDto[AccessOneTimeTicketElement];
        }

        public static void SetAccessOneTimeTicket(this ResourceDto resourceDto, AccessOneTimeTicketDto value)
        {
            resourceDto[AccessOneTimeTicketElement] = value;
        }


        public static FollowMeDataAccessDto GetFollowMeDataAccess(this ResourceDto resourceDto)
        {
            return (FollowMeDataAccessDto)resourceDto[FollowMeDataAccessElement];
        }

        public static void SetFollowMeDataAccess(this ResourceDto resourceDto, FollowMeDataAccessDto value)
        {
            resourceDto[FollowMeDataAccessElement] = value;
        }


        public static DesktopInfoDto GetDesktopInfo(this ResourceDto resourceDto)
        {
            return (DesktopInfoDto)resourceDto[DesktopInfoElement];
        }

        public static void SetDesktopInfo(this ResourceDto resourceDto, DesktopInfoDto value)
        {
            resourceDto[DesktopInfoElement] = value;
        }


        /// <summary>
        /// The value is cast to AssignDesktopDto. AssignDesktopParametersDto derives only from
        /// object, so storing one under this key makes GetAssignDesktop throw InvalidCastException.
        /// </summary>
        public static AssignDesktopDto GetAssignDesktop(this ResourceDto resourceDto)
        {
            return (AssignDesktopDto)resourceDto[AssignDesktopElement];
        }

        public static void SetAssignDesktop(this ResourceDto resourceDto, AssignDesktopDto value)
        {
            resourceDto[AssignDesktopElement] = value;
        }



        /// <summary>
        /// Like Enabled, Featured and the workflow flags, this is a three-state flag: true, false,
        /// or null for unset.
        /// </summary>
        public static bool? GetAggregatedResource(this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[AggregatedResourceElement];
        }

        public static void SetAggregatedResource(this ResourceDto resourceDto, bool? value)
        {
            resourceDto[AggregatedResourceElement] = value;
        }


        /// <summary>
        /// PublisherResourceId and PublisherName are plain strings kept under separate keys.
        /// Nothing here keeps them consistent with each other or with the id key.
        /// </summary>
        public static string GetPublisherResourceId(this ResourceDto resourceDto)
        {
            return (string)resourceDto[PublisherResourceIdElement];
        }

        public static void SetPublisherResourceId(this ResourceDto resourceDto, string value)
        {
            resourceDto[PublisherResourceIdElement] = value;
        }


        public static string GetPublisherName(this ResourceDto resourceDto)
        {
            return (string)resourceDto[PublisherNameElement];
        }

        public static void SetPublisherName(this ResourceDto resourceDto, string value)
        {
            resourceDto[PublisherNameElement] = value;
        }
    }
}
