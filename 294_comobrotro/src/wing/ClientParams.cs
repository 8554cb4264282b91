using System;
using System.Collections.Generic;

namespace com.obrotro.wing
{
    /// <summary>
    /// This class declares a list of custom client parameters.
    /// The parameters can be literal or templates.
    /// The literal argument is value by itself, for example:
    ///     MyCustomParam=MyValue
    /// </summary>
    public class ClientParams
    {
        /// <summary>
        /// Holds one parameter: its value, never null once set, and whether it is literal or
        /// templated.
        /// </summary>
        private sealed class ParamRecord
        {
            public string Value { get; set; }
            public Boolean IsLiteral { get; set; }
        }

        /// <summary>
        /// Sorted keys keep GetNames and ToString in a stable alphabetical order.
        /// </summary>
        private readonly SortedDictionary<string, ParamRecord> clientParams = new SortedDictionary<string, ParamRecord>();

        public ClientParams() { }

        public ClientParams(ClientParams src)
        {
            if (src == null)
            {
                throw new System.ArgumentException("ClientParams copy ctor cannot have null param");
            }
            foreach (KeyValuePair<string, ParamRecord> p in src.clientParams)
            {
                // Records are shared with the source rather than copied; this is safe only as long
                // as records are replaced on set and never changed in place.
                clientParams[p.Key] = p.Value;
            }
        }

        /// <summary>
        /// Returns the value of the parameter in the list. Might be literal or 
        /// templated parameter string.
        /// </summary>
        /// <param name="name">Might be predefined parameter id (__params__*) or 
        /// the literal name.</param>
        /// <returns>Returns null in the case of unknown paramter name.</returns>
        public string getParam(string name)
        {
            ParamRecord value;
            if (!clientParams.TryGetValue(name, out value))
                return null;
            return value.Value;
        }

        /// <summary>
        /// Returns true  if the parameter is literal or false if it may be templated. 
        /// If the parameter is not in the list, return false.
        /// </summary>
        public Boolean isLiteralParam(string name)
        {
            ParamRecord value;
            if (!clientParams.TryGetValue(name, out value))
                return false;
            return value.IsLiteral;
        }
        
        /// <summary>
        /// Sets the statement parameter.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public void setStringParam(string name, string value)
        {
            // A null value is stored as an empty string, so getParam returns null only for a name
            // that is not present.
            ParamRecord param = new ParamRecord()
            {
                Value = (value != null) ? value : "",
                IsLiteral = false
            };
            // An existing name is replaced, including a change between literal and templated.
            clientParams[name] = param;
        }

        /// <summary>
        /// Sets the literal parameter. In that case any value (supported by 
        /// the back end) is accepted.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public void setLiteralParam(string name, string value)
        {
            ParamRecord param = new ParamRecord()
            {
                Value = (value != null) ? value : "",
                IsLiteral = true
            };
            clientParams[name] = param;
        }

        /// <summary>
        /// Removes parameter by its name from the list.
        /// </summary>
        public void removeParam(string name)
        {
            clientParams.Remove(name);
        }

        /// <summary>
        /// Returns the list of the parameter names.
        /// </summary>
        public List<string> GetNames()
        {
            return new List<string>(clientParams.Keys);
        }

        /// <summary>
        /// String presentation of the object. Used for debug purposes only.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (KeyValuePair<string, ParamRecord> p in clientParams)
            {
                result = result + "(" + p.Key + "," + (p.Value.IsLiteral ? "L:" : "S:") +
                                        p.Value.Value + ")";
            }
            return "[" + result + "]";
        }
    }
}
