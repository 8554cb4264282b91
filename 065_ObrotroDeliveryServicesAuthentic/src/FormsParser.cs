using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.IO;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Properties;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol
{
    /// <summary>
    /// Wraps one reply document. The body is read and parsed once in the constructor, and every
    /// property after that runs an XPath query against the kept document, so a property read
    /// repeatedly costs a query each time.
    /// </summary>
    public class FormsParser
    {
        #region constants

        /// <summary>
        /// Local prefix bound to the protocol namespace in CreateNsManager. Every *Element path
        /// below is written with it, so renaming it means changing all of them together.
        /// </summary>
        public const string NsMgrPrefix = "ag";
        public const string AuthResponseTag = "AuthenticateResponse";
        /// <summary>
        /// Each *Element constant is a single "/ag:Tag" step, so paths are built by concatenation.
        /// For example, AuthResponseElement + ResultElement gives
        /// "/ag:AuthenticateResponse/ag:Result".
        /// </summary>
        public const string AuthResponseElement = "/ag:" + AuthResponseTag;
        public const string StatusTag = "Status";
        public const string StatusElement = "/ag:" + StatusTag;
        public const string ResultTag = "Result";
        public const string ResultElement = "/ag:" + ResultTag;
        public const string StateContextTag = "StateContext";
        public const string StateContextElement = "/ag:" + StateContextTag;
        public const string LogMessageTag = "LogMessage";
        public const string LogMessageElement = "/ag:" + LogMessageTag;
        public const string CredentialUpdateInfoListTag = "CredentialUpdateInformationList";
        public const string CredentialUpdateInfoListElement = "/ag:" + CredentialUpdateInfoListTag;
        public const string CredentialUpdateInfoTag = "CredentialUpdateInformation";
        public const string CredentialUpdateInfoElement = "/ag:" + CredentialUpdateInfoTag;
        public const string CredentialDisplayNameTag = "CredentialDisplayName";
        public const string CredentialDisplayNameElement = "/ag:" + CredentialDisplayNameTag;
        public const string AuthenticationInfoIdTag = "AuthenticationInfoId";
        public const string AuthenticationInfoIdElement = "/ag:" + AuthenticationInfoIdTag;
        public const string ExpiryTimeTag = "ExpiryTime";
        public const string ExpiryTimeElement = "/ag:" + ExpiryTimeTag;
        public const string TimeRemainingTag = "TimeRemaining";
        public const string TimeRemainingElement = "/ag:" + TimeRemainingTag;
        public const string CredentialUpdateServiceTag = "CredentialUpdateService";
        public const string CredentialUpdateServiceElement = "/ag:" + CredentialUpdateServiceTag;
        public const string AuthRequirementsTag = "AuthenticationRequirements";
        public const string AuthRequirementsElement = "/ag:" + AuthRequirementsTag;
        public const string PostBackTag = "PostBack";
        public const string PostBackElement = "/ag:" + PostBackTag;
        public const string CancelPostBackTag = "CancelPostBack";
        public const string CancelPostBackElement = "/ag:" + CancelPostBackTag;
        public const string CancelButtonTextTag = "CancelButtonText";
        public const string CancelButtonTextElement = "/ag:" + CancelButtonTextTag;
        public const string TimeoutTag = "Timeout";
        public const string TimeoutElement = "/ag:" + TimeoutTag;
        public const string RequirementsTag = "Requirements";
        public const string RequirementsElement = "/ag:" + RequirementsTag;
        public const string RequirementTag = "Requirement";
        public const string RequirementElement = "/ag:" + RequirementTag;
        public const string CredentialTag = "Credential";
        public const string CredentialElement = "/ag:" + CredentialTag;
        public const string IdTag = "ID";
        public const string IdElement = "/ag:" + IdTag;
        public const string SaveIdTag = "SaveID";
        public const string SaveIdElement = "/ag:" + SaveIdTag;
        public const string TypeTag = "Type";
        public const string TypeElement = "/ag:" + TypeTag;
        public const string LabelTag = "Label";
        public const string LabelElement = "/ag:" + LabelTag;
        public const string HighlightFieldsTag = "HighlightFields";
        public const string HighlightFieldsElement = "/ag:" + HighlightFieldsTag;
        public const string CredentialIdTag = "CredentialID";
        public const string CredentialIdElement = "/ag:" + CredentialIdTag;
        public const string TextTag = "Text";
        public const string TextElement = "/ag:" + TextTag;
        public const string BinaryTag = "Binary";
        public const string BinaryElement = "/ag:" + BinaryTag;
        public const string InputTag = "Input";
        public const string InputElement = "/ag:" + InputTag;
        public const string AssistiveTextTag = "AssistiveText";
        public const string AssistiveTextElement = "/ag:" + AssistiveTextTag;
        public const string SecretTag = "Secret";
        public const string SecretElement = "/ag:" + SecretTag;
        public const string ReadOnlyTag = "ReadOnly";
        public const string ReadOnlyElement = "/ag:" + ReadOnlyTag;
        public const string InitialValueTag = "InitialValue";
        public const string InitialValueElement = "/ag:" + InitialValueTag;
        public const string ConstraintTag = "Constraint";
        public const string ConstraintElement = "/ag:" + ConstraintTag;
        public const string RadioButtonTag = "RadioButton";
        public const string RadioButtonElement = "/ag:" + RadioButtonTag;
        public const string InitialSelectionTag = "InitialSelection";
        public const string InitialSelectionElement = "/ag:" + InitialSelectionTag;
        public const string DisplayValuesTag = "DisplayValues";
        public const string DisplayValuesElement = "/ag:" + DisplayValuesTag;
        public const string DisplayValueTag = "DisplayValue";
        public const string DisplayValueElement = "/ag:" + DisplayValueTag;
        public const string DisplayTag = "Display";
        public const string DisplayElement = "/ag:" + DisplayTag;
        public const string ValueTag = "Value";
        public const string ValueElement = "/ag:" + ValueTag;
        public const string ComboBoxTag = "ComboBox";
        public const string ComboBoxElement = "/ag:" + ComboBoxTag;
        public const string MultiComboBoxTag = "MultiComboBox";
        public const string MultiComboBoxElement = "/ag:" + MultiComboBoxTag;
        public const string SelectTag = "Select";
        public const string SelectElement = "/ag:" + SelectTag;
        public const string ButtonTag = "Button";
        public const string ButtonElement = "/ag:" + ButtonTag;
        public const string CheckBoxTag = "CheckBox";
        public const string CheckBoxElement = "/ag:" + CheckBoxTag;

        #endregion
        
        private readonly XmlDocument xmlDoc;
        private readonly XmlNamespaceManager nsManager;

        #region constructors

        /// <summary>
        /// Reads the entire response body, which consumes the stream. Throws FormsParserException
        /// when the root is not AuthenticateResponse in the protocol namespace, and XmlException
        /// when the body is not well-formed XML.
        /// </summary>
        public FormsParser(HttpWebResponse response)
        {
            // The document must exist before the namespace manager, because the manager shares the
            // document's NameTable.
            this.xmlDoc = GetXmlDocument(response);
            this.nsManager = CreateNsManager(xmlDoc);

            if (!ContainsFormsProtocolResponse())
            {
                throw new FormsParserException(Resources.NotFormsProtocolResponse);
            }
            
        }

        /// <summary>
        /// Checks only the HTTP status and the content type, without reading the body. StartsWith
        /// allows parameters after the type, such as "; charset=utf-8". A response with no
        /// ContentType set will throw here.
        /// </summary>
        public static bool IsFormsProtocolResponse(HttpWebResponse response)
        {

            if (response.StatusCode == HttpStatusCode.OK &&
                response.ContentType.StartsWith(FormsElements.FormsProtocolContentType, StringComparison.Ordinal))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region public props
        /// <summary>
        /// Raw body text, set while the document is loaded, so it holds the text that was parsed.
        /// </summary>
        public string Response
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a string representing the result of the response.
        /// </summary>
        public string Result
        {
            get
            {
                // Returns the first match only. A missing element gives null, and the Is*Result
                // checks then return false.
                XmlNode n = GetNode(AuthResponseElement + ResultElement);

                if (n != null)
                {
                    return n.InnerText;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets a string representing the status of the response.
        /// </summary>
        public string Status
        {
            get
            {
                XmlNode n = GetNode(AuthResponseElement + StatusElement);

                if (n != null)
                {
                    return n.InnerText;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Determines whether the Status returned a success.
        /// </summary>
        public bool IsSuccessStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusSuccess);
            }
        }

        /// <summary>
        /// Determines whether the Status returned an internal failure.
        /// </summary>
        public bool IsInternalFailureStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorInternalFailure);
            }
        }

        /// <summary>
        /// Determines whether the Status returned parameters not expected.
        /// </summary>
        public bool IsParamsNotExpectedStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorParamsNotExpected);
            }
        }

        /// <summary>
        /// Determines whether the Status returned an invalid session.
        /// </summary>
        public bool IsSessionInvalidStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorSessionInvalid);
            }
        }

        /// <summary>
        /// Determines whether the Status returned a bad request.
        /// </summary>
        public bool IsBadRequestStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorBadRequest);
            }
        }

        /// <summary>
        /// Determines whether the Result returned a success.
        /// </summary>
        public bool IsSuccessResult
        {
            get
            {
                return CheckResult(FormsElements.ResultSuccess);
            }
        }

        /// <summary>
        /// Determines whether the Result returned a cancelled message.
        /// </summary>
        public bool IsCancelledResult
        {
            get
            {
                return CheckResult(FormsElements.ResultCancelled);
            }
        }

        /// <summary>
        /// Determines whether the Result returned a fail message.
        /// </summary>
        public bool IsFailResult
        {
            get
            {
                return CheckResult(FormsElements.ResultFail);
            }
        }

        /// <summary>
        /// Determines whether the Result returned a more info message.
        /// </summary>
        public bool IsMoreInfoResult
        {
            get
            {
                return CheckResult(FormsElements.ResultMoreInfo);
            }
        }

        /// <summary>
        /// Determines whether the Result returned an update credentials message.
        /// </summary>
        public bool IsUpdateCredentialsResult
        {
            get
            {
                return CheckResult(FormsElements.ResultUpdateCredentials);
            }
        }

        /// <summary>
        /// True if the response contains a cancel button
        /// </summary>
        public bool HasCancelButton
        {
            get
            {
                // Reports only that the element exists. CancelButtonText can still throw if the
                // element is present but empty.
                return !(GetNode(AuthResponseElement + AuthRequirementsElement + CancelButtonTextElement) == null);
            }
        }

        /// <summary>
        /// Gets a string representing the text to display 
        /// on the cancel button defined for a form; throws
        /// if it does not exist or is empty.
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                XmlNode n = GetNode(AuthResponseElement + AuthRequirementsElement + CancelButtonTextElement);

                // A missing element and an empty one are treated the same way, as an error.
                if (n != null && !string.IsNullOrEmpty(n.InnerText))
                {
                    return n.InnerText;
                }
                else
                {
                   throw new FormsParserException(Resources.CancelButtonTextEmpty);
                
                }
            }
        }

        /// <summary>
        /// Gets a string representing the URL which should
        /// be used with the HTTP POST method during an authentication.
        /// </summary>
        public string PostbackUrl
        {
            get
            {
                XmlNode n = GetNode(AuthResponseElement + AuthRequirementsElement + PostBackElement);

                if (n != null && !string.IsNullOrEmpty(n.InnerText))
                {
                    return n.InnerText;
                }
                else
                {
                    throw new FormsParserException(Resources.NoPostBack);
                }
            }
        }

        /// <summary>
        /// Gets a string representing the URL which should
        /// be used with the HTTP POST method for an authentication
        /// that user cancelled.
        /// </summary>
        public string CancelPostbackUrl
        {
            get
            {
                // Unlike PostbackUrl, this is optional: a missing element returns an empty string
                // instead of throwing.
                XmlNode n = GetNode(AuthResponseElement + AuthRequirementsElement + CancelPostBackElement);
                if (n != null)
                {
                    return n.InnerText;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets an array of error messages
        /// </summary>
        public FormsMessage[] ErrorMessages
        {
            get
            {
                return GetMessages(FormsElements.LabelTypeError);
            }
        }

        /// <summary>
        /// Gets an array of warning messages
        /// </summary>
        public FormsMessage[] WarningMessages
        {
            get
            {
                return GetMessages(FormsElements.LabelTypeWarning);
            }
        }

        /// <summary>
        /// Gets an array of information messages
        /// </summary>
        public FormsMessage[] InfoMessages
        {
            get
            {
                return GetMessages(FormsElements.LabelTypeInformation);
            }
        }

        #endregion public props

        #region xml related methods

        /// <summary>
        /// Retrieves the nodes defined by the given xPath
        /// </summary>
        /// <param name="xPath">xPath of nodes to retrieve</param>
        /// <returns>XmlNodeList of nodes retrieved</returns>
        public XmlNodeList GetNodes(string xPath)
        {
            XmlNodeList nl = xmlDoc.SelectNodes(xPath, this.nsManager);

            return nl;
        }

        /// <summary>
        /// Retrieves the nodes (xPath must not have leading '/')
        /// </summary>
        /// <param name="xPath">xPath of node list relative to node</param>
        /// <param name="node">XmlNode specifying top of xml hierarchy</param>
        /// <returns>XmlNodeList of nodes retrieved</returns>
        public XmlNodeList GetSubNodes(XmlNode node, string xPath)
        {
            // The path is evaluated relative to node, so a leading '/' would search from the
            // document root instead.
            XmlNodeList nl = node.SelectNodes(xPath, this.nsManager);
            return nl;
        }

        /// <summary>
        /// Retrieves the node (xPath must not have leading '/')
        /// </summary>
        /// <param name="xPath">xPath of node relative to node</param>
        /// <param name="node">XmlNode specifying top of xml hierarchy</param>
        /// <returns>XmlNode retrieved</returns>
        public XmlNode GetSubNode(XmlNode node, string xPath)
        {
            XmlNode n = node.SelectSingleNode(xPath, nsManager);
            return n;
        }

        /// <summary>
        /// Retrieves the node
        /// </summary>
        /// <param name="xPath">xPath of node to retrieve</param>
        /// <returns>XmlNode retrieved</returns>
        public XmlNode GetNode(string xPath)
        {
            XmlNode n = xmlDoc.SelectSingleNode(xPath, this.nsManager);
            return n;
        }

        #endregion


        #region private helpers
        /// <summary>
        /// Retrieves an array of messages from a type
        /// </summary>
        /// <param name="msgType">type as defined by <see cref="FormsElements.LabelTypeError"/></param>
        /// <returns>FormsMessage array</returns>
        private FormsMessage[] GetMessages(string msgType)
        {
            //select label nodes of the appropriate text

            //build xpath expression "BASEPATH/LABEL[TYPE='LABELTYPE']", e.g. "/authenticateresponse/authenticationrequirements/requirements/requirement/label[type='warning']"
            XmlNodeList nodes = GetNodes(AuthResponseElement + AuthRequirementsElement + RequirementsElement + RequirementElement + LabelElement + TypeElement + "[text()='" + msgType + "']/ancestor::" + LabelElement.Substring(1));

            // Always returns an array, which is empty when nothing matches, never null.
            List<FormsMessage> messages = new List<FormsMessage>();
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    //being a message node, <text> should come before <highlightfields>
                    XmlNode textNode = GetSubNode(node, TextElement.Substring(1));
                    // Only CredentialID children directly under HighlightFields are collected. A
                    // label with no highlight fields still gives a message whose Ids array is
                    // empty.
                    XmlNodeList credentialNodes = GetSubNodes(node, HighlightFieldsElement.Substring(1) + CredentialIdElement);

                    // Labels without a Text child are skipped silently. SelectNodes does not
                    // return null, so the second test never excludes anything.
                    if (textNode != null && credentialNodes != null)
                    {
                        List<string> credIds = new List<string>();
                        foreach (XmlNode n in credentialNodes)
                        {
                            credIds.Add(n.InnerText);
                        }

                        FormsMessage msg = new FormsMessage()
                            {
                                Key = textNode.InnerText,
                                Ids = credIds.ToArray(),
                                Type = msgType
                            };

                        messages.Add(msg);
                    }

                }
            }

            return messages.ToArray();
            
        }

        /// <summary>
        /// Equals on the constant handles a null Status, giving false instead of throwing.
        /// </summary>
        private bool CheckStatus(string expected)
        {
            return (expected.Equals(this.Status, StringComparison.Ordinal));
        }

        private bool CheckResult(string expected)
        {
            return (expected.Equals(this.Result, StringComparison.Ordinal));
        }

        /// <summary>
        /// This method checks whether this is a forms protocol response.
        /// </summary>
        /// <returns>true if this is a forms protocol response, false if not</returns>
        private bool ContainsFormsProtocolResponse()
        {
            // The root must be AuthenticateResponse in the protocol namespace. The same local name
            // in any other namespace is rejected.
            XmlNode node = xmlDoc.SelectSingleNode(AuthResponseElement, nsManager);
            return (node != null);
           
        }


        
        /// <summary>
        /// Without this mapping, every "ag:" path would throw an XPathException for an undefined
        /// prefix.
        /// </summary>
        private static XmlNamespaceManager CreateNsManager(XmlDocument doc)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace(NsMgrPrefix, FormsElements.FormsProtocolXmlNamespaceV1);
            return nsmgr;
        } 

        /// <summary>
        /// This method retrieves the contents of 
        /// the response when it is an authentication response
        /// </summary>
        /// <param name="response">HttpWebResponse.</param>
        /// <returns>XmlDocument representing forms protocol response</returns>
        private XmlDocument GetXmlDocument(HttpWebResponse response)
        {
                using (Stream s = response.GetResponseStream())
                {
                    // StreamReader detects the encoding from the byte order mark, falling back to
                    // UTF-8. The charset in the Content-Type header is not used.
                    using (StreamReader sr = new StreamReader(s))
                    {
                        this.Response = sr.ReadToEnd();

                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external DTDs and entities are never fetched while
                        // loading.
                        doc.XmlResolver = null;
                        doc.LoadXml(this.Response);
                        return doc;
                    }
                }
        }

        #endregion
    }
    public class FormsParserException : Exception
    {
        public FormsParserException(string message)
            : base(message)
        {

        }
    }
}
