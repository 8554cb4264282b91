/*
 * Lists session operation outcomes; XmlSerializer maps each one by its XmlEnum name, so Failed and
 * Failure stay distinct as "failed" and "failure" in the XML.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    /// <summary>
    /// The outcome of a session operation (disconnect, logoff).
    /// </summary>
    [Serializable]
    public enum SessionResultStatusDto
    {
        [XmlEnum(Name = "success")]
        Success,
        [XmlEnum(Name = "failed")]
        Failed,
        [XmlEnum(Name = "failure")]
        Failure,
        [XmlEnum(Name = "retryNeeded")]
        RetryNeeded,
        [XmlEnum(Name = "disconnected")]
        Disconnected
    }
}
