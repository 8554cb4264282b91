using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace com.obrotro.wing
{
    /// <summary>
    /// Class for trasferring launch ticket(RDS ticket), mainly for web/native client to hold data during the launch.
    /// </summary>
    [Serializable]
    public class Ticket
    {
        /// <summary>
        /// AppLaunchInfo.AppType
        /// </summary>
        /// 
        [XmlAttribute(AttributeName = "tag")] //backward compatibility to Rade,Actually this just represent app type
        public string Tag
        { get; set; }

        /// <summary>
        /// AppLaunchInfo.BrowserName
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// AppLaunchInfo.FriendlyName.NoOp
        /// </summary>
        /// 
        [XmlAttribute(AttributeName = "farmName")] //backward compatibility to Rade
        public string FarmName { get; set; }

        /// <summary>
        /// To base64.
        /// </summary>
        /// <returns></returns>
        public string ToBase64()
        {
            // serialize the ticket and encode as a string and return
            XmlSerializer serializer = new XmlSerializer(typeof(Ticket));

            // Any failure is logged as a warning holding only the stack trace, and null is
            // returned. Callers must check for null.
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // Tag and FarmName are written as XML attributes and Value as the element
                    // text, then the whole document is base64-encoded.
                    serializer.Serialize(outputStream, this);
                    return Convert.ToBase64String(outputStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper.Tracer.WriteWarning(
                    "Error creating the base64 representation of the ticket. Details: {0}", ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// From base64.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static Ticket FromBase64(string value)
        {
            // deserialize the ticket and return            
            XmlSerializer serializer = new XmlSerializer(typeof(Ticket));
            
            try
            {
                // Null input throws ArgumentNullException and malformed base64 throws
                // FormatException. Both are caught below, so the method returns null.
                using (MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(value)))
                {
                    // XML that is not a Ticket document makes Deserialize throw
                    // InvalidOperationException, which is also caught and gives null.
                    Ticket ticket = (Ticket)serializer.Deserialize(inputStream);
                    return ticket;
                }
            }
            catch (Exception ex)
            {
                Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper.Tracer.WriteWarning(
                    "Error parsing the ticket value. Details: {0}", ex.StackTrace);
                return null;
            }
        }
    }
}
