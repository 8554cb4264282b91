/*
 * Holds the launch URL for a session as a url element and rejects null for it.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    public class LaunchIcaDto : ICloneable
    {
        [XmlIgnore]
        private string url;

        [XmlElement(ElementName = "url", IsNullable = false)]
        public string Url
        {
            get { return url; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.url = value;
            }
        }

        /// <summary>
        /// Clone goes through the Url setter, so cloning an instance whose url was never set throws
        /// ArgumentNullException.
        /// </summary>
        public object Clone()
        {
            return new LaunchIcaDto
            {
                Url = Url
            };
        }
    }
}
