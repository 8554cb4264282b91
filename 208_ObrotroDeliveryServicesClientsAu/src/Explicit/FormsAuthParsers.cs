/*
 * Reads the XML forms protocol message an authentication server returns and answers questions
 * about it. FormsParser loads the whole response body once in its constructor and keeps both the
 * raw text and a parsed document for XPath lookups in the protocol namespace. It rejects bodies
 * without an AuthenticateResponse root, and its properties query the document afresh on each
 * access. FormsExplicitParser recognises particular forms by the credential IDs they contain.
 * FormsElements holds the protocol's content type, namespace and string values, and FormsMessage
 * is a small class whose equality ignores the order of its field IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml;

using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;
using System.Xml.Schema;
using System.Xml.XPath;

using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    /// <summary>
    /// Protocol literals: the XML namespace and content type, then the allowed text of the Status
    /// and Result elements, and the credential and label type names. FormsParser compares Status
    /// and Result ordinally, so case must match exactly.
    /// </summary>
    public class FormsElements
    {
        public const string FormsProtocolXmlNamespaceV1 = "http://obrotro.com/authentication/response/1";
        /// <summary>
        /// AuthenticationHttpHelper also sends this in its Accept header, and
        /// IsFormsProtocolResponse matches it as a prefix.
        /// </summary>
        public const string FormsProtocolContentType = "application/vnd.obrotro.authenticateresponse-1+xml";

        /// <summary>
        /// StatusSuccess and ResultSuccess share the text "success" but are compared against
        /// different elements, Status and Result.
        /// </summary>
        public const string StatusSuccess = "success";
        public const string StatusErrorParamsNotExpected = "error-params-not-expected";
        public const string StatusErrorSessionInvalid = "error-sessionid-invalid";
        public const string StatusErrorInternalFailure = "error-internal-failure";
        public const string StatusErrorBadRequest = "error-bad-request";

        public const string ResultSuccess = "success";
        public const string ResultFail = "fail";
        public const string ResultCancelled = "cancelled";
        public const string ResultMoreInfo = "more-info";
        public const string ResultUpdateCredentials = "update-credentials";

        public const string CredentialTypeNone = "none";
        public const string CredentialTypeUserName = "username";
        public const string CredentialTypeDomain = "domain";
        public const string CredentialTypePassword = "password";
        public const string CredentialTypeNewPassword = "newpassword";
        public const string CredentialTypePasscode = "passcode";
        public const string CredentialTypeSaveCredentials = "savecredentials";
        public const string CredentialTypeTextCredential = "textcredential";
        public const string CredentialTypeX509 = "x509";

        public const string LabelTypeNone = "none";
        public const string LabelTypePlain = "plain";
        public const string LabelTypeHeading = "heading";
        public const string LabelTypeInformation = "information";
        public const string LabelTypeWarning = "warning";
        public const string LabelTypeError = "error";
        public const string LabelTypeConfirmation = "confirmation";
        public const string LabelTypeImage = "image";
    }

    public class FormsParser
    {
        /// <summary>
        /// Prefix bound to the protocol namespace in CreateNsManager. Every *Element path uses it,
        /// so the message's own prefix does not matter, only its namespace URI.
        /// </summary>
        public const string NsMgrPrefix = "ag";

        public const string AuthResponseTag = "AuthenticateResponse";
        /// <summary>
        /// Each *Element constant is a one-step absolute path fragment, and they are concatenated
        /// into full paths. For example, AuthResponseElement + StatusElement is
        /// "/ag:AuthenticateResponse/ag:Status".
        /// </summary>
        public const string AuthResponseElement = "/" + NsMgrPrefix + ":" + AuthResponseTag;

        public const string StatusTag = "Status";
        public const string StatusElement = "/" + NsMgrPrefix + ":" + StatusTag;

        public const string ResultTag = "Result";
        public const string ResultElement = "/" + NsMgrPrefix + ":" + ResultTag;

        public const string StateContextTag = "StateContext";
        public const string StateContextElement = "/" + NsMgrPrefix + ":" + StateContextTag;

        public const string LogMessageTag = "LogMessage";
        public const string LogMessageElement = "/" + NsMgrPrefix + ":" + LogMessageTag;

        public const string CredentialUpdateInfoListTag = "CredentialUpdateInformationList";
        public const string CredentialUpdateInfoListElement = "/" + NsMgrPrefix + ":" + CredentialUpdateInfoListTag;

        public const string CredentialUpdateInfoTag = "CredentialUpdateInformation";
        public const string CredentialUpdateInfoElement = "/" + NsMgrPrefix + ":" + CredentialUpdateInfoTag;

        public const string CredentialDisplayNameTag = "CredentialDisplayName";
        public const string CredentialDisplayNameElement = "/" + NsMgrPrefix + ":" + CredentialDisplayNameTag;

        public const string AuthenticationInfoIdTag = "AuthenticationInfoId";
        public const string AuthenticationInfoIdElement = "/" + NsMgrPrefix + ":" + AuthenticationInfoIdTag;

        public const string ExpiryTimeTag = "ExpiryTime";
        public const string ExpiryTimeElement = "/" + NsMgrPrefix + ":" + ExpiryTimeTag;

        public const string TimeRemainingTag = "TimeRemaining";
        public const string TimeRemainingElement = "/" + NsMgrPrefix + ":" + TimeRemainingTag;

        public const string CredentialUpdateServiceTag = "CredentialUpdateService";
        public const string CredentialUpdateServiceElement = "/" + NsMgrPrefix + ":" + CredentialUpdateServiceTag;

        public const string AuthRequirementsTag = "AuthenticationRequirements";
        public const string AuthRequirementsElement = "/" + NsMgrPrefix + ":" + AuthRequirementsTag;

        public const string PostBackTag = "PostBack";
        public const string PostBackElement = "/" + NsMgrPrefix + ":" + PostBackTag;

        public const string CancelPostBackTag = "CancelPostBack";
        public const string CancelPostBackElement = "/" + NsMgrPrefix + ":" + CancelPostBackTag;

        public const string CancelButtonTextTag = "CancelButtonText";
        public const string CancelButtonTextElement = "/" + NsMgrPrefix + ":" + CancelButtonTextTag;

        public const string TimeoutTag = "Timeout";
        public const string TimeoutElement = "/" + NsMgrPrefix + ":" + TimeoutTag;

        public const string RequirementsTag = "Requirements";
        public const string RequirementsElement = "/" + NsMgrPrefix + ":" + RequirementsTag;

        public const string RequirementTag = "Requirement";
        public const string RequirementElement = "/" + NsMgrPrefix + ":" + RequirementTag;

        public const string CredentialTag = "Credential";
        public const string CredentialElement = "/" + NsMgrPrefix + ":" + CredentialTag;

        public const string IdTag = "ID";
        public const string IdElement = "/" + NsMgrPrefix + ":" + IdTag;

        public const string SaveIdTag = "SaveID";
        public const string SaveIdElement = "/" + NsMgrPrefix + ":" + SaveIdTag;

        public const string TypeTag = "Type";
        public const string TypeElement = "/" + NsMgrPrefix + ":" + TypeTag;

        public const string LabelTag = "Label";
        public const string LabelElement = "/" + NsMgrPrefix + ":" + LabelTag;

        public const string HighlightFieldsTag = "HighlightFields";
        public const string HighlightFieldsElement = "/" + NsMgrPrefix + ":" + HighlightFieldsTag;

        public const string CredentialIdTag = "CredentialID";
        public const string CredentialIdElement = "/" + NsMgrPrefix + ":" + CredentialIdTag;

        public const string TextTag = "Text";
        public const string TextElement = "/" + NsMgrPrefix + ":" + TextTag;

        public const string BinaryTag = "Binary";
        public const string BinaryElement = "/" + NsMgrPrefix + ":" + BinaryTag;

        public const string InputTag = "Input";
        public const string InputElement = "/" + NsMgrPrefix + ":" + InputTag;

        public const string AssistiveTextTag = "AssistiveText";
        public const string AssistiveTextElement = "/" + NsMgrPrefix + ":" + AssistiveTextTag;

        public const string SecretTag = "Secret";
        public const string SecretElement = "/" + NsMgrPrefix + ":" + SecretTag;

        public const string ReadOnlyTag = "ReadOnly";
        public const string ReadOnlyElement = "/" + NsMgrPrefix + ":" + ReadOnlyTag;

        public const string InitialValueTag = "InitialValue";
        public const string InitialValueElement = "/" + NsMgrPrefix + ":" + InitialValueTag;

        public const string ConstraintTag = "Constraint";
        public const string ConstraintElement = "/" + NsMgrPrefix + ":" + ConstraintTag;

        public const string RadioButtonTag = "RadioButton";
        public const string RadioButtonElement = "/" + NsMgrPrefix + ":" + RadioButtonTag;

        public const string InitialSelectionTag = "InitialSelection";
        public const string InitialSelectionElement = "/" + NsMgrPrefix + ":" + InitialSelectionTag;

        public const string DisplayValuesTag = "DisplayValues";
        public const string DisplayValuesElement = "/" + NsMgrPrefix + ":" + DisplayValuesTag;

        public const string DisplayValueTag = "DisplayValue";
        public const string DisplayValueElement = "/" + NsMgrPrefix + ":" + DisplayValueTag;

        public const string DisplayTag = "Display";
        public const string DisplayElement = "/" + NsMgrPrefix + ":" + DisplayTag;

        public const string ValueTag = "Value";
        public const string ValueElement = "/" + NsMgrPrefix + ":" + ValueTag;

        public const string ComboBoxTag = "ComboBox";
        public const string ComboBoxElement = "/" + NsMgrPrefix + ":" + ComboBoxTag;

        public const string MultiComboBoxTag = "MultiComboBox";
        public const string MultiComboBoxElement = "/" + NsMgrPrefix + ":" + MultiComboBoxTag;

        public const string SelectTag = "Select";
        public const string SelectElement = "/" + NsMgrPrefix + ":" + SelectTag;

        public const string ButtonTag = "Button";
        public const string ButtonElement = "/" + NsMgrPrefix + ":" + ButtonTag;

        public const string CheckBoxTag = "CheckBox";
        public const string CheckBoxElement = "/" + NsMgrPrefix + ":" + CheckBoxTag;

        /// <summary>
        /// Both are set once in the constructor and only read afterwards.
        /// </summary>
        private readonly XmlDocument xmlDoc;
        private readonly XmlNamespaceManager nsManager;

        /// <summary>
        /// Order matters: the document is loaded and the namespace manager built before the root
        /// check, which needs both. Invalid XML makes LoadXml throw an XmlException. Well-formed
        /// XML without an AuthenticateResponse root in the protocol namespace gives a
        /// FormsParserException. The response stream is consumed here, so it cannot be read again.
        /// </summary>
        public FormsParser(HttpWebResponse response)
        {
            xmlDoc = GetXmlDocument(response);
            nsManager = CreateNsManager(xmlDoc);

            if (!ContainsFormsProtocolResponse())
            {
                throw new FormsParserException("The response does not contain a Forms Protocol message");
            }
        }

        /// <summary>
        /// True only for a 200 OK whose content type starts with the forms protocol type, so a
        /// suffix such as "; charset=utf-8" still matches. Any other status, redirects included,
        /// gives false.
        /// </summary>
        public static bool IsFormsProtocolResponse(HttpWebResponse response)
        {
            if (response.StatusCode == HttpStatusCode.OK && response.ContentType.StartsWith(FormsElements.FormsProtocolContentType, StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The full body text as read, set as a side effect of GetXmlDocument during construction.
        /// </summary>
        public string Response { get; private set; }

        /// <summary>
        /// Null when the message has no Result element; otherwise the element's inner text, with
        /// the text of any child elements concatenated.
        /// </summary>
        public string Result
        {
            get
            {
                XmlNode node = GetNode(AuthResponseElement + ResultElement);
                return node == null ? null : node.InnerText;
            }
        }

        /// <summary>
        /// Same lookup as Result, on the Status element; null when absent.
        /// </summary>
        public string Status
        {
            get
            {
                XmlNode node = GetNode(AuthResponseElement + StatusElement);
                return node == null ? null : node.InnerText;
            }
        }

        /// <summary>
        /// CheckStatus calls Equals on the expected constant, so a missing Status makes every check
        /// false rather than throwing.
        /// </summary>
        public bool IsSuccessStatus  { get { return CheckStatus(FormsElements.StatusSuccess); }}
        public bool IsInternalFailureStatus  { get { return CheckStatus(FormsElements.StatusErrorInternalFailure); }}
        public bool IsParamsNotExpectedStatus  { get { return CheckStatus(FormsElements.StatusErrorParamsNotExpected); }}
        public bool IsSessionInvalidStatus  { get { return CheckStatus(FormsElements.StatusErrorSessionInvalid); }}
        public bool IsBadRequestStatus  { get { return CheckStatus(FormsElements.StatusErrorBadRequest); }}

        /// <summary>
        /// At most one of these is true for a given message, since each compares the same Result
        /// text with a different constant.
        /// </summary>
        public bool IsSuccessResult  { get { return CheckResult(FormsElements.ResultSuccess); }}
        public bool IsCancelledResult { get { return CheckResult(FormsElements.ResultCancelled); } }
        public bool IsFailResult { get { return CheckResult(FormsElements.ResultFail); } }
        public bool IsMoreInfoResult { get { return CheckResult(FormsElements.ResultMoreInfo); } }
        public bool IsUpdateCredentialsResult { get { return CheckResult(FormsElements.ResultUpdateCredentials); } }

        /// <summary>
        /// Required: a missing or empty PostBack throws FormsParserException. CancelPostbackUrl
        /// differs and returns an empty string when its element is absent.
        /// </summary>
        public string PostbackUrl
        {
            get
            {
                XmlNode node = GetNode(AuthResponseElement + AuthRequirementsElement + PostBackElement);
                if (node != null && !String.IsNullOrEmpty(node.InnerText))
                {
                    return node.InnerText;
                }
                throw new FormsParserException("The message does not contain a PostBack value");
            }
        }


        public string CancelPostbackUrl
        {
            get
            {
                XmlNode node = GetNode(AuthResponseElement + AuthRequirementsElement + CancelPostBackElement);
                return node == null ? String.Empty : node.InnerText;
            }
        }

        /// <summary>
        /// Evaluates an XPath built from the *Element constants against the stored document and
        /// returns the first match, or null. Paths must use the "ag" prefix, the only one
        /// registered.
        /// </summary>
        public XmlNode GetNode(string xPath)
        {   
            XmlNode node = xmlDoc.SelectSingleNode(xPath, nsManager);
            return node;
        }

        private bool CheckStatus(string expected)
        {
            return expected.Equals(Status, StringComparison.Ordinal);
        }

        private bool CheckResult(string expected)
        {
            return expected.Equals(Result, StringComparison.Ordinal);
        }

        /// <summary>
        /// Checks only that the root is AuthenticateResponse in the protocol namespace; the
        /// contents are not validated.
        /// </summary>
        private bool ContainsFormsProtocolResponse()
        {
            return xmlDoc.SelectSingleNode(AuthResponseElement, nsManager) != null;
        }

        private static XmlNamespaceManager CreateNsManager(XmlDocument doc)
        {
            // The manager shares the document's NameTable and maps the prefix "ag" to
            // FormsProtocolXmlNamespaceV1 and nothing else.
            XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);
            nsManager.AddNamespace(NsMgrPrefix, FormsElements.FormsProtocolXmlNamespaceV1);
            return nsManager;
        }

        /// <summary>
        /// Reads the stream to its end with StreamReader's default UTF-8 decoding and
        /// byte-order-mark detection, and disposes the reader and stream afterwards.
        /// </summary>
        private XmlDocument GetXmlDocument(HttpWebResponse response)
        {
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
            {
                Response = sr.ReadToEnd();

                var doc = new XmlDocument();
                doc.LoadXml(Response);

                return doc;
            }
        }
    }

    /// <summary>
    /// Recognises specific explicit forms by looking for Credential requirements with known IDs;
    /// each property runs new XPath queries.
    /// </summary>
    public class FormsExplicitParser : FormsParser
    {
        public FormsExplicitParser(HttpWebResponse response) : base(response)
        {
        }

        /// <summary>
        /// A login form needs all three IDs present: loginBtn, username and password. If any one is
        /// missing, the result is false.
        /// </summary>
        public Boolean IsLoginForm
        {
            get { return GetCredentialElement("loginBtn") != null && GetCredentialElement("username") != null && GetCredentialElement("password") != null;
            }
        }

        /// <summary>
        /// This check and IsFailureMessageForm each look for a single button ID only, so neither
        /// requires any username or password field.
        /// </summary>
        public Boolean IsChangePasswordConfirmForm
        {
            get
            {
                return GetCredentialElement("changePasswordConfirmBtn") != null;
            }
        }

        public Boolean IsFailureMessageForm
        {
            get
            {
                return GetCredentialElement("failureMessageConfirmBtn") != null;
            }
        }

        /// <summary>
        /// Finds the Credential whose ID child has exactly the given text, walking up from the
        /// matching ID to its Credential ancestor. For "username" the path is
        /// /ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:Requirements/ag:Requirement/ag:Credential/ag:ID[text()='username']/ancestor::ag:Credential.
        /// </summary>
        private XmlNode GetCredentialElement(string id)
        {
            return GetNode(AuthResponseElement + AuthRequirementsElement + RequirementsElement + RequirementElement + CredentialElement + IdElement + "[text()='" + id +"']" + "/ancestor::" + NsMgrPrefix + ":" + CredentialTag);
        }
    }

    /// <summary>
    /// A key, a type and a set of field IDs, compared as a whole by value.
    /// </summary>
    public class FormsMessage
    {
        private string[] fieldIds;

        public string Key { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Never returns null: an unset or null array reads as empty. Equals reads the backing
        /// field instead, so there a null array and an empty one do not compare equal.
        /// </summary>
        public string[] Ids
        {
            get
            {
                return this.fieldIds ?? new string[0];
            }
            set
            {
                this.fieldIds = value;
            }
        }
      
        /// <summary>
        /// Key and Type must match ordinally. The ID arrays must then be both null, or of equal
        /// length with each of this object's IDs found in the other. Order is ignored, so ["a","b"]
        /// equals ["b","a"].
        /// </summary>
        public override bool Equals(object obj)
        {
            FormsMessage messageObj = obj as FormsMessage;

            if (messageObj == null)
            {
                return false;
            }

            if (!this.Key.Equals(messageObj.Key, StringComparison.Ordinal))
            {
                return false;
            }

            if (!this.Type.Equals(messageObj.Type, StringComparison.Ordinal))
            {
                return false;
            }

            if (this.fieldIds == null)
            {
                return messageObj.fieldIds == null;
            }

            if (messageObj.fieldIds == null)
            {
                return false;
            }

            if (this.fieldIds.Length != messageObj.fieldIds.Length)
            {
                return false;
            }

            // The arrays are copied to lists only to use Contains. Each lookup is a linear scan,
            // so the comparison is quadratic in the number of IDs.
            List<string> thisList = new List<string>(this.fieldIds);
            List<string> thatList = new List<string>(messageObj.fieldIds);

            foreach (string field in thisList)
            {
                if (!thatList.Contains(field))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shifts the Key hash left 8 bits, XORs in every ID hash, then XORs the Key hash again.
        /// XOR ignores order, which keeps the hash consistent with the order-insensitive Equals.
        /// Type is not mixed in, so objects differing only by Type share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int keyHash = Key != null ? Key.GetHashCode() : 0;
            int hashCode = keyHash << 8;

            if (fieldIds != null)
            {
                foreach (string field in fieldIds)
                {
                    hashCode ^= field.GetHashCode();
                }
            }

            return hashCode ^ keyHash;
        }
    }
}
