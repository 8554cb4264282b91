/*
 * Holds an optional license type and offline mode, writes each only when it is set, and copies
 * both nullable values in Clone.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class RadeDto : ICloneable
    {
        /// <summary>
        /// Both enums are nullable so that a missing element stays distinct from the enum's default
        /// value.
        /// </summary>
        [XmlElement("licenseType", Order = 1)]
        public RadeLicenseTypeDto? LicenseType { get; set; }

        [XmlIgnore]
        public bool LicenseTypeSpecified
        {
            get { return LicenseType.HasValue; }
        }

        [XmlElement("offlineMode", Order = 2)]
        public RadeOfflineModeDto? OfflineMode { get; set; }

        [XmlIgnore]
        public bool OfflineModeSpecified
        {
            get { return OfflineMode.HasValue; }
        }

        public object Clone()
        {
            return new RadeDto
            {
                LicenseType = LicenseType,
                OfflineMode = OfflineMode
            };
        }
    }
}
