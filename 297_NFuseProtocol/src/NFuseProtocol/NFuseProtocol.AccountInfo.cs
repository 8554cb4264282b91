/*
 * Holds one account-information message for the XML runtime: a repeated ID structure, an error id
 * string and an MPS error structure. The static descriptor table gives the runtime each tag's type
 * and XML shape. The runtime then writes values in through setField and reads them out through
 * getObjectField, keyed by the same tag strings. Every field is object-typed, so the bool and int
 * setters always report false, and every getter except getObjectField throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TAccountInfo : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// fieldLookup below is built from this array during type initialization, so this array
        /// must stay declared first. Each XmlTag must also be unique, or ToDictionary throws and
        /// the type cannot initialize.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

        public TID[] ID;
        public string ErrorId;

        public TMPSError MPSError;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Tags are compared ordinally and case-sensitively, and an unknown tag returns false
        /// rather than throwing. ID is passed by reference to the inherited ExtendArray, while
        /// ErrorId and MPSError are simply overwritten. A boxed value of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ID".Equals(fieldName))
            {
                ExtendArray(ref ID, (TID) value);
                return true;
            }
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string) value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError) value;
                return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary>
        /// ID comes back as the stored array reference, so a caller's changes to its elements are
        /// seen by this message.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ID".Equals(fieldName))
            {
                return ID;
            }
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }

            throw new System.ArgumentException();
        }
    }
}
