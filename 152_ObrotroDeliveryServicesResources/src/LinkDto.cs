/*
 * Defines an abstract base holding a single url element in a fixed resources namespace, and nine
 * subclasses of identical shape that differ only by type. Each subclass adds two Clone methods
 * that copy Url into a new instance of its own type.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public abstract class UrlTypeDto
    {
        /// <summary>
        /// The namespace is set here, so the url element stays in it whatever namespace the
        /// enclosing element uses.
        /// </summary>
        [XmlElement("url", Namespace  = "http://obrotro.com/delivery-services/2-0/resources")]
        public string Url { get; set; }

        /// <summary>
        /// Returns the same value as the Url property.
        /// </summary>
        public string GetUrl()
        {
            return Url;
        }
    }

    [Serializable]
    public class LinkDto :  UrlTypeDto, ICloneable
    {
        #region ICloneable members
        /// <summary>
        /// The public Clone returns the concrete type; strings are immutable, so copying the
        /// reference yields an independent copy.
        /// </summary>
        public LinkDto Clone()
        {
            return new LinkDto { Url = Url };
        }

        /// <summary>
        /// Explicit implementation satisfies ICloneable, whose Clone returns object, next to the
        /// typed public Clone of the same name.
        /// </summary>
        object ICloneable.Clone()
        {
            return new LinkDto { Url = Url };
        }
        #endregion
    }

    /// <summary>
    /// Same Url and cloning as LinkDto; only the type differs.
    /// </summary>
    [Serializable]
    public class LaunchIcaDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public LaunchIcaDto Clone()
        {
            return new LaunchIcaDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new LaunchIcaDto { Url = Url };
        }
        #endregion
    }

    [Serializable]
    public class LaunchRadeDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public LaunchRadeDto Clone()
        {
            return new LaunchRadeDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new LaunchRadeDto { Url = Url };
        }
        #endregion
    }

    /// <summary>
    /// Clone here returns ImageDto, so a caller cloning a typed reference needs no cast.
    /// </summary>
    [Serializable]
    public class ImageDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public ImageDto Clone()
        {
            return new ImageDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new ImageDto { Url = Url };
        }
        #endregion
    }

    [Serializable]
    public class IconDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public IconDto Clone()
        {
            return new IconDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new IconDto { Url = Url };
        }
        #endregion
    }
    
    /// <summary>
    /// As in the other subclasses, a copy from either Clone shares no mutable state with the
    /// source, since Url is the only member.
    /// </summary>
    [Serializable]
    public class MachinePowerOffDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public MachinePowerOffDto Clone()
        {
            return new MachinePowerOffDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new MachinePowerOffDto { Url = Url };
        }
        #endregion
    }

    [Serializable]
    public class AccessOneTimeTicketDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public AccessOneTimeTicketDto Clone()
        {
            return new AccessOneTimeTicketDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new AccessOneTimeTicketDto { Url = Url };
        }
        #endregion
    }

    [Serializable]
    public class FollowMeDataAccessDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public FollowMeDataAccessDto Clone()
        {
            return new FollowMeDataAccessDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new FollowMeDataAccessDto { Url = Url };
        }
        #endregion
    }

    [Serializable]
    public class AssignDesktopDto : UrlTypeDto, ICloneable
    {
        #region ICloneable members
        public AssignDesktopDto Clone()
        {
            return new AssignDesktopDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new AssignDesktopDto { Url = Url };
        }
        #endregion
    }
}
