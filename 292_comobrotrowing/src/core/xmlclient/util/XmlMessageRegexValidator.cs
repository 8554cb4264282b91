/*
 * Validates an XML message by walking its elements and matching every non-empty string value
 * against a regular expression keyed by the element's tag. isValid wraps the message in an
 * enumeration, and validateMessage recurses into collections and calls validateItem for each leaf.
 * The first failure stops the walk and is traced.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.xml.rt;
using com.obrotro.xml.rt.enumeration;
using com.obrotro.xml.rt.enumeration.impl;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class XmlMessageRegexValidator : XmlMessageValidator
    {
        private readonly Dictionary<string, Regex> validationRules; 

        public XmlMessageRegexValidator(Dictionary<string, Regex> validationRules)
        {
            this.validationRules = validationRules;
        }

        public bool isValid(XmlMessage request)
        {
            XmlEnumeration messageEnum = new XMessageEnumeration(request);
            return validateMessage(messageEnum);
        }

        private bool validateMessage(XmlEnumeration xmlEnum)
        {
            bool isValid = true;
            try
            {
                // The isValid guard stops enumeration at the first failing element, including a
                // failure returned from a nested collection.
                while (isValid && xmlEnum.hasMoreElements())
                {
                    XmlElement currentElem = xmlEnum.getNextElement();
                    // Empty strings, and elements that are neither strings nor collections, are
                    // skipped and count as valid.
                    if (currentElem.isString() && !currentElem.isEmpty())
                    {
                        isValid = validateItem(currentElem.getTag(), currentElem.stringValue());
                    }
                    else if (currentElem.isCollection())
                    {
                        isValid = validateMessage(currentElem.getEnumeration());
                    }
                }
            }
            catch (XmlEnumerationException e)
            {
                isValid = false;
                traceError("message enumeration failed, "+e.Message, "", "");
            }
            return isValid;
        }

        /// <summary>
        /// A tag with no rule fails, so the dictionary acts as a whitelist. IsMatch is unanchored,
        /// so a pattern like "[0-9]+" accepts "a1" unless it is written as "^[0-9]+$".
        /// </summary>
        private bool validateItem(string tag, string stringValue)
        {
            bool isValid = true;
            if (validationRules.ContainsKey(tag))
            {
                if (!validationRules[tag].IsMatch(stringValue))
                {
                    isValid = false;
                    traceError("element failed to match rule", tag, stringValue);
                }
            }
            else
            {
                isValid = false;
                traceError("element not defined in rule set", tag, stringValue);
            }
            return isValid;
        }

        private static void traceError(string reason, string tag, string stringValue)
        {
            WingTraceHelper.RadeValidation.WriteError("Validation failed, reason: {0}; element: {1}; value: {2}",
                                                                       reason, tag, stringValue);
        }

    }
}
