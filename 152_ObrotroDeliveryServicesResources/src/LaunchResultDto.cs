/*
 * Describes the outcome of a launch as a status attribute and an optional result detail element
 * under the launch root, and compares instances by those two values.
 */
using System;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(RootElement, Namespace = LaunchResultNamespace)]
    public class LaunchResultDto
    {
        [Serializable]
        public enum LaunchStatus
        {
            /// <summary>
            /// Values start at 1, so an unset Status is 0, which matches no member and has no XML
            /// name.
            /// </summary>
            [XmlEnum(Name = "success")]
            Success = 1,
            [XmlEnum(Name = "retry")]
            Retry = 2,
            [XmlEnum(Name = "failure")]
            Failure = 3,
        }

        internal const string LaunchResultNamespace = "http://obrotro.com/delivery-services/1-0/launch";
        internal const string RootElement = "launch";
        internal const string LaunchResultElement = "result";
        internal const string StatusElement = "status";

        [XmlAttribute(AttributeName = StatusElement)]
        public LaunchStatus Status { get; set; }

        [XmlElement(ElementName = LaunchResultElement)]
        public LaunchResultDetailDto ResultDetail { get; set; }

        #region Equality members

        public bool Equals(LaunchResultDto other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // ResultDetail is compared with Equals, which LaunchResultDetailDto does not override,
            // so two results match only when they share one detail instance or both have none.
            return EqualsWithNulls(other.Status, Status) && EqualsWithNulls(other.ResultDetail, ResultDetail);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(LaunchResultDto)) return false;
            return Equals((LaunchResultDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Enum hashes equal their underlying value, so Success with no detail gives 1*397
                // ^ 0 = 397; unchecked lets the product wrap instead of throwing.
                return (Status.GetHashCode() * 397) ^ (ResultDetail != null ? ResultDetail.GetHashCode() : 0);
            }
        }

        private static bool EqualsWithNulls(object value1, object value2)
        {
            return null != value1 ? Equals(value1, value2) : null == value2;
        }

        #endregion
    }
}
