/*
 * Describes optional client launch settings serialized under the launchparams root element, where
 * every unset value is left out of the XML. Each member pairs with a read-only XSpecified property
 * that XmlSerializer checks before writing X, and each such flag just tests whether X is non-null
 * or has a value. Element order is fixed by the Order values 1 to 18.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(ROOT_ELEMENT, Namespace = LAUNCH_PARAMETERS_NAMESPACE)]
    public class LaunchParametersDto : IClientParameters
    {
        /// <summary>
        /// Used by the XmlRoot attribute above, so changing it changes the namespace every
        /// launchparams document is written and read in.
        /// </summary>
        internal const string LAUNCH_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/launchparams";
        internal const string ROOT_ELEMENT = "launchparams";

        /// <summary>
        /// Once any member carries an Order, XmlSerializer requires every serialized member to
        /// carry one, so a new element needs its own Order value.
        /// </summary>
        [XmlElement(ElementName = "deviceId", Order = 1)]
        public string DeviceId { get; set; }

        /// <summary>
        /// XmlIgnore keeps the flag from being written as an element itself; the serializer still
        /// pairs it with DeviceId by the name DeviceId plus Specified.
        /// </summary>
        [XmlIgnore]
        public bool DeviceIdSpecified
        {
            get { return DeviceId != null; }
        }

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get { return ClientName != null; }
        }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get { return ClientAddress != null; }
        }

        /// <summary>
        /// Nullable enum: null is left out, and a set value is written in the enum's XML text form.
        /// </summary>
        [XmlElement(ElementName = "audio", Order = 4)]
        public AudioTypeDto? AudioType { get; set; }

        [XmlIgnore]
        public bool AudioTypeSpecified
        {
            get { return AudioType.HasValue; }
        }

        [XmlElement(ElementName = "colorDepth", Order = 5)]
        public ColorDepthTypeDto? ColorDepth { get; set; }

        [XmlIgnore]
        public bool ColorDepthSpecified
        {
            get { return ColorDepth.HasValue; }
        }

        [XmlElement(ElementName = "display", Order = 6)]
        public DisplayTypeDto? Display { get; set; }

        [XmlIgnore]
        public bool DisplaySpecified
        {
            get { return Display.HasValue; }
        }

        /// <summary>
        /// For example DisplayPercent 75 is written as
        /// &lt;displayPercent&gt;75&lt;/displayPercent&gt;, and null writes no element.
        /// </summary>
        [XmlElement(ElementName = "displayPercent", Order = 7)]
        public int? DisplayPercent { get; set; }

        [XmlIgnore]
        public bool DisplayPercentSpecified
        {
            get { return DisplayPercent.HasValue; }
        }

        /// <summary>
        /// Reference type, so presence is a null check rather than HasValue.
        /// </summary>
        [XmlElement(ElementName = "displayAbsolute", Order = 8)]
        public Size2DDto DisplayAbsolute { get; set; }

        [XmlIgnore]
        public bool DisplayAbsoluteSpecified
        {
            get { return DisplayAbsolute != null; }
        }

        [XmlElement(ElementName = "transparentKeyPassthrough", Order = 9)]
        public TransparentKeyTypeDto? TransparentKeyPassthrough { get; set; }

        [XmlIgnore]
        public bool TransparentKeyPassthroughSpecified
        {
            get { return TransparentKeyPassthrough.HasValue; }
        }

        /// <summary>
        /// bool? members write true or false when set and nothing when null, so false and unset
        /// stay distinct.
        /// </summary>
        [XmlElement(ElementName = "specialFolderRedirection", Order = 10)]
        public bool? SpecialFolderRedirection { get; set; }

        [XmlIgnore]
        public bool SpecialFolderRedirectionSpecified
        {
            get { return SpecialFolderRedirection.HasValue; }
        }

        [XmlElement(ElementName = "clearTypeRemoting", Order = 11)]
        public bool? ClearTypeRemoting { get; set; }

        [XmlIgnore]
        public bool ClearTypeRemotingSpecified
        {
            get { return ClearTypeRemoting.HasValue; }
        }

        [XmlElement(ElementName = "virtualComPort", Order = 12)]
        public bool? VirtualComPort { get; set; }

        [XmlIgnore]
        public bool VirtualComPortSpecified
        {
            get { return VirtualComPort.HasValue; }
        }

        [XmlElement(ElementName = "comPortMapping", Order = 13)]
        public bool? ComPortMapping { get; set; }

        [XmlIgnore]
        public bool ComPortMappingSpecified
        {
            get { return ComPortMapping.HasValue; }
        }

        [XmlElement(ElementName = "clientPrinter", Order = 14)]
        public bool? ClientPrinter { get; set; }

        [XmlIgnore]
        public bool ClientPrinterSpecified
        {
            get { return ClientPrinter.HasValue; }
        }

        [XmlElement(ElementName = "showDesktopViewer", Order = 15)]
        public bool? ShowDesktopViewer { get; set; }

        [XmlIgnore]
        public bool ShowDesktopViewerSpecified
        {
            get { return ShowDesktopViewer.HasValue; }
        }

        /// <summary>
        /// For strings an empty string still counts as specified and is written as an empty
        /// element; only null is left out.
        /// </summary>
        [XmlElement(ElementName = "launcher", Order = 16)]
        public string Launcher { get; set; }

        [XmlIgnore]
        public bool LauncherSpecified
        {
            get { return Launcher != null; }
        }

        [XmlElement(ElementName = "title", Order = 17)]
        public string Title { get; set; }

        [XmlIgnore]
        public bool TitleSpecified
        {
            get { return Title != null; }
        }

        [XmlElement(ElementName = "template", Order = 18)]
        public string Template { get; set; }

        [XmlIgnore]
        public bool TemplateSpecified
        {
            get { return Template != null; }
        }
    }
}
