/*
 * Carries the details of an error reported for an XML service request: request class, error ID,
 * arguments, properties, suggested resolutions, and an internal error type and value. Every field
 * except the request class is optional and settable. ToString assembles whichever fields are
 * present into one diagnostic line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class XmlServiceErrorInfo
    {
        private readonly string[] args;
        private string internalErrorType;

        /// <summary>
        /// The request class must be non-empty, or an ArgumentException is thrown; errorId may be
        /// null or empty.
        /// </summary>
        public XmlServiceErrorInfo(string requestClass, string errorId)
        {
            if (String.IsNullOrEmpty(requestClass))
            {
                throw new ArgumentException("Must specify a request class");
            }
            this.RequestClass = requestClass;
            this.ErrorId = errorId;
        }

        public XmlServiceErrorInfo(string requestClass, string errorId, string[] args)
            : this(requestClass, errorId)
        {
            this.args = args;
        }

        public string RequestClass { get; private set; }

        public string ErrorId { get; set; }

        public string[] Arguments { get; set; }

        public Dictionary<String, Object> Properties { get; set; }

        public ErrorResolution[] SuggestedResolutions { get; set; }

        public String InternalErrorType
        {
            get { return internalErrorType; }
            set { internalErrorType = value; }
        }

        public String InternalErrorValue { get; set; }

        /// <summary>
        /// Sections appear in a fixed order, and null ones are omitted. For ID "E1", class "Foo"
        /// and args {"a","b"}, the result is XmlServiceErrorInfo for error ID "E1" [Request class:
        /// Foo; Arguments: a,b;].
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("XmlServiceErrorInfo for error ID \"" + ErrorId + "\" " );
            result.Append("[");
            result.Append("Request class: " + RequestClass + "; ");
            if (args != null)
                result.Append(EnumerableToString("Arguments", args));
            if (internalErrorType != null)
                result.Append("Internal error type: " + internalErrorType + "; ");
            if (InternalErrorValue != null)
                result.Append("Internal error value: "+ InternalErrorValue + "; ");
            // Only the dictionary values are printed, not their keys.
            if (Properties != null)
                result.Append(EnumerableToString("Properties", Properties.Values));
            if (SuggestedResolutions != null)
                result.Append(EnumerableToString("Suggested Resolutions", SuggestedResolutions));
            result.Append("]");
            return result.ToString();
        }

        private string EnumerableToString<T>(string name, IEnumerable<T> values) 
        {
            // Null items become empty strings, so {"a", null} prints as "a,".
            var convertedItems = (values.Select(value => value == null ? "" : value.ToString()));
						var valuesArray = convertedItems.ToArray();
						var valuesTogether = String.Join(",", valuesArray);
            return name + ": " + valuesTogether + ";";
        }
    }
}
