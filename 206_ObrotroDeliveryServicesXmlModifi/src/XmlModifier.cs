/*
 * Applies an instruction XML document to a source XML document. Each non-comment child of the
 * instruction root names one operation: adding or removing an element, setting or removing an
 * attribute, or setting the declaration encoding. They run in document order, so later
 * instructions see earlier changes. Each handler checks its instruction's attributes through
 * GetAttributes, resolves its xpath from the source document node and edits that document in
 * place. Failures are thrown as XmlModifierException with one of the error keys below and, where
 * known, the instruction element and attribute. The file-path overload saves the source only after
 * every instruction succeeds.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public class XmlModifier
    {
        #region Error Constants

        /// <summary>
        /// Keys given to the XmlModifierException thrown for each kind of failure below; the string
        /// value of XmlSaveFailedErrorKey differs from the constant's own name.
        /// </summary>
        public const string XmlLoadFailedErrorKey = "XmlLoadFailed";
        public const string XmlSaveFailedErrorKey = "SourceFileSaveFailed";
        public const string UnrecognisedElementErrorKey = "UnrecognisedInstructionElement";
        public const string MissingAttributeErrorKey = "AttributeMissing";
        public const string InvalidAttributeValueErrorKey = "InvalidAttributeValue";
        public const string NoElementIdentifiedErrorKey = "NoElementIdentified";
        public const string UnableToRemoveElementErrorKey = "UnableToRemoveElement";
        public const string ElementAlreadyExistsErrorKey = "ElementAlreadyExists";
        public const string BeforeAndAfterSpecifiedErrorKey = "BeforeAndAfterSpecified";
        public const string UnableToAddElementErrorKey = "UnableToAddElement";
        public const string NoRelativeElementIdentifiedErrorKey = "NoRelativeElementIdentified";
        public const string UnexpectedAttributeErrorKey = "UnexpectedAttribute";
        public const string NoSuchAttributeErrorKey = "NoSuchAttribute";
        public const string UnableToSetAttributeErrorKey = "UnableToSetAttribute";
        public const string UnableToRemoveAttributeErrorKey = "UnableToRemoveAttribute";
        public const string ExtraElementsFoundErrorKey = "ExtraElementsFound";
        public const string NoXmlDeclarationFoundErrorKey = "NoXmlDeclarationFound";

        #endregion

        #region Attribute Constants

        /// <summary>
        /// Attribute names accepted on instruction elements; GetAttributes rejects any attribute
        /// whose local name is not in a handler's expected set.
        /// </summary>
        public const string XpathAttributeName = "xpath";
        public const string NameAttributeName = "name";
        public const string ValueAttributeName = "value";
        public const string EnsurexpathAttributeName = "ensurexpath";
        public const string KeyAttributeName = "key";
        public const string CollisionAttributeName = "collision";
        public const string BeforeAttributeName = "before";
        public const string AfterAttributeName = "after";
        public const string EncodingAttributeName = "encoding";

        /// <summary>
        /// Allowed values of the collision attribute, matched case-sensitively by
        /// GetCollisionValue; an absent attribute means error.
        /// </summary>
        public const string OverwriteCollisionValue = "overwrite";
        public const string IgnoreCollisionValue = "ignore";
        public const string ErrorCollisionValue = "error";
        public const string AppendCollisionValue = "append";

        #endregion

        /// <summary>
        /// Instruction element names, compared with each instruction's local name, so a namespace
        /// prefix on an instruction makes no difference.
        /// </summary>
        public const string AddElement = "addElement";
        public const string RemoveElement = "removeElement";
        public const string SetAttribute = "setAttribute";
        public const string RemoveAttribute = "removeAttribute";
        public const string SetDeclaration = "setDeclaration";

        /// <summary>
        /// Modifies a source XML file using an instruction XML file
        /// </summary>
        public static void Process(string sourceXmlFilePath, string instructionXmlFilePath)
        {
            // An empty path is rejected the same way as a null one, with ArgumentNullException.
            if (string.IsNullOrEmpty(sourceXmlFilePath))
            {
                throw new ArgumentNullException("sourceXmlFilePath");
            }

            if (string.IsNullOrEmpty(instructionXmlFilePath))
            {
                throw new ArgumentNullException("instructionXmlFilePath");
            }

            Trace.WriteLine("XmlModifier.Process: sourceXmlFilePath:" + sourceXmlFilePath);
            Trace.WriteLine("XmlModifier.Process: instructionXmlFilePath:" + instructionXmlFilePath);

            // Both files load through GetXmlDocument, so any load failure becomes an XmlLoadFailed
            // error before any instruction runs.
            var sourceXml = GetXmlDocument(sourceXmlFilePath);
            var instructionDocument = GetXmlDocument(instructionXmlFilePath);

            Process(sourceXml, instructionDocument);

            // Saving comes last, so if any instruction throws, the file on disk stays as it was
            // and the in-memory edits from earlier instructions are discarded.
            SaveXmlDocument(sourceXml, sourceXmlFilePath);
        }

        /// <summary>
        /// Modifies a source XML document using an instruction XML document
        /// </summary>
        public static void Process(XmlDocument sourceXml, XmlDocument instructionXml)
        {
            if (sourceXml == null)
            {
                throw new ArgumentNullException("sourceXml");
            }

            if (instructionXml == null)
            {
                throw new ArgumentNullException("instructionXml");
            }

            // sourceRoot is used by the handlers only to reach its owner document; each xpath is
            // evaluated from that document node.
            var sourceRoot = sourceXml.DocumentElement;
            var instructionsRoot = instructionXml.DocumentElement;

            // An instruction document with no root element applies nothing.
            if (instructionsRoot != null)
            {
                var childInstructions = instructionsRoot.ChildNodes;

                // Only direct children of the instruction root count as instructions, and comments
                // are skipped. Any other node, such as a text node whose local name is #text,
                // falls to the default case and throws UnrecognisedInstructionElement. The first
                // failing instruction stops the loop.
                foreach (var instruction in childInstructions.Cast<XmlNode>().Where(node => !XmlNodeType.Comment.Equals(node.NodeType)))
                {
                    switch (instruction.LocalName)
                    {
                        case AddElement:
                            DoAddElement(sourceRoot, instruction);
                            break;

                        case RemoveElement:
                            DoRemoveElement(sourceRoot, instruction);
                            break;

                        case SetAttribute:
                            DoSetAttribute(sourceRoot, instruction);
                            break;

                        case RemoveAttribute:
                            DoRemoveAttribute(sourceRoot, instruction);
                            break;

                        case SetDeclaration:
                            DoSetDeclaration(sourceRoot, instruction);
                            break;

                        default:
                            throw new XmlModifierException(UnrecognisedElementErrorKey) {Element = instruction};
                    }
                }
            }
        }

        /// <summary>
        /// Sets the encoding in the source document's XML declaration; the encoding attribute must
        /// be present but may be empty. Example: with no declaration and encoding="utf-8", a
        /// version 1.0 declaration is created and put first. With no declaration and an empty
        /// encoding nothing happens. With an existing declaration the encoding is overwritten, even
        /// with an empty string.
        /// </summary>
        private static void DoSetDeclaration(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var encodingAttributeProperties = new AttributeProperties
                                              {
                                                  CanBeEmpty = true,
                                                  Optional = false,
                                                  IsXpath = false
                                              };

            var attributeNameProperties = new Dictionary<string, AttributeProperties>
                                          {
                                              {EncodingAttributeName, encodingAttributeProperties}
                                          };
            
            var attributes = GetAttributes(instructionNode, attributeNameProperties);

            var encodingAttribute = (XmlAttribute)attributes[EncodingAttributeName];
            var encoding = encodingAttribute != null ? encodingAttribute.Value : null;

            if (encoding == null)
            {
                encoding = string.Empty;
            }

            var sourceXmlDocument = sourceRoot.OwnerDocument;

            // Looks only among the document's own top-level children and takes the first
            // declaration found.
            var xmlDeclaration = sourceXmlDocument.ChildNodes.Cast<XmlNode>().OfType<XmlDeclaration>().FirstOrDefault();

            if (xmlDeclaration == null)
            {
                if (string.IsNullOrEmpty(encoding))
                {
                    return;
                }

                xmlDeclaration = sourceXmlDocument.CreateXmlDeclaration("1.0", null, null);
                
                // Prepended so the new declaration comes before the root element and every other
                // top-level node.
                sourceXmlDocument.PrependChild(xmlDeclaration);
            }

            xmlDeclaration.Encoding = encoding;
        }

        /// <summary>
        /// Removes the attribute given by name from the element matched by xpath. Both attributes
        /// are required and non-empty, and both must compile as XPath. Because the xpath is
        /// evaluated from the document node, a relative path such as config/item behaves as if
        /// rooted. If the element lacks the attribute, nothing happens.
        /// </summary>
        private static void DoRemoveAttribute(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var xpathAttributeProperties = new AttributeProperties
                                           {
                                               CanBeEmpty = false,
                                               Optional = false,
                                               IsXpath = true
                                           };


            var nameAttributeProperties = new AttributeProperties
                                          {
                                              CanBeEmpty = false,
                                              Optional = false,
                                              IsXpath = true
                                          };

            var attributeNameProperties = new Dictionary<string, AttributeProperties>
                                          {
                                              {XpathAttributeName, xpathAttributeProperties},
                                              {NameAttributeName, nameAttributeProperties}
                                          };

            var attributes = GetAttributes(instructionNode, attributeNameProperties);

            var xpathAttribute = (XmlAttribute)attributes[XpathAttributeName];
            var nameAttribute = (XmlAttribute)attributes[NameAttributeName];

            var elementToChangeAttribute = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);

            // No match and a match that isn't an element, such as an attribute or text node, both
            // fail with NoElementIdentified. This check comes before the child check, so it is the
            // one reported when both apply.
            if (elementToChangeAttribute == null || elementToChangeAttribute.NodeType != XmlNodeType.Element)
            {
                var exception = new XmlModifierException(NoElementIdentifiedErrorKey) {Element = instructionNode, Attribute = xpathAttribute};
                throw exception;
            }
            // ChildNodes counts every child, so any text or comment inside the instruction also
            // fails with ExtraElementsFound.
            if (instructionNode.ChildNodes.Count != 0)
            {
                var exception = new XmlModifierException(ExtraElementsFoundErrorKey) {Element = instructionNode, Attribute = xpathAttribute};
                throw exception;
            }

            // The collection indexer finds the attribute by its qualified name.
            var deleteMe = elementToChangeAttribute.Attributes[nameAttribute.Value];

            if (deleteMe != null)
            {
                elementToChangeAttribute.Attributes.Remove(deleteMe);
            }
        }

        /// <summary>
        /// Creates or updates the attribute given by name on the element matched by xpath, giving
        /// it the value attribute's text, which may be empty. With ensurexpath="true" the chain of
        /// elements along xpath is built first by EnsureXPath, so the target can be created on
        /// demand. "false" skips that step, and any other value fails.
        /// </summary>
        private static void DoSetAttribute(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var xpathAttributeProperties = new AttributeProperties
            {
                CanBeEmpty = false,
                Optional = false,
                IsXpath = true
            };


            var nameAttributeProperties = new AttributeProperties
            {
                CanBeEmpty = false,
                Optional = false,
                IsXpath = true
            };

            var valueAttributeProperties = new AttributeProperties
            {
                CanBeEmpty = true,
                Optional = false,
                IsXpath = false
            };

            var ensureXpathAttributeProperties = new AttributeProperties 
                                          {
                                              CanBeEmpty = false,
                                              Optional = true,
                                              IsXpath = false
                                          };

            var attributeNameProperties = new Dictionary<string, AttributeProperties>
                                          {
                                              {XpathAttributeName, xpathAttributeProperties},
                                              {NameAttributeName, nameAttributeProperties},
                                              {ValueAttributeName, valueAttributeProperties},
                                              {EnsurexpathAttributeName, ensureXpathAttributeProperties}
                                          };

            var attributes = GetAttributes(instructionNode, attributeNameProperties);

            var xpathAttribute = (XmlAttribute)attributes[XpathAttributeName];
            var ensureXpathAttribute = (XmlAttribute)attributes[EnsurexpathAttributeName];
            var nameAttribute = (XmlAttribute)attributes[NameAttributeName];
            var valueAttribute = (XmlAttribute)attributes[ValueAttributeName];

            if (ensureXpathAttribute != null)
            {
                bool ensureXpath;

                // bool.TryParse accepts true or false in any letter case; values such as yes or 1
                // are rejected with InvalidAttributeValue.
                if (bool.TryParse(ensureXpathAttribute.Value, out ensureXpath))
                {
                    if (ensureXpath)
                    {
                        try
                        {
                            EnsureXPath(sourceRoot, xpathAttribute.Value);      
                        }
                        catch (XmlModifierException ex)
                        {
                            // EnsureXPath has no access to the instruction, so it is attached here
                            // and the same exception is rethrown with its stack intact.
                            ex.Element = instructionNode;
                            throw;
                        }
                    }
                }
                else
                {
                    throw new XmlModifierException(InvalidAttributeValueErrorKey) { Attribute = ensureXpathAttribute, Element = instructionNode };
                }
            }

            var elementToChangeAttribute = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);

            if (elementToChangeAttribute == null || elementToChangeAttribute.NodeType != XmlNodeType.Element)
            {
                var exception = new XmlModifierException(NoElementIdentifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                throw exception;
            }
            if (instructionNode.ChildNodes.Count != 0)
            {
                throw new XmlModifierException(ExtraElementsFoundErrorKey){Attribute = xpathAttribute, Element = instructionNode };
            }

            // An existing attribute is reused, so only its value changes and it keeps its place
            // among the element's attributes.
            var attributeToSet = elementToChangeAttribute.Attributes[nameAttribute.Value];

            try
            {
                if (attributeToSet == null)
                {
                    try
                    {
                        // CreateAttribute throws XmlException for an invalid attribute name; that
                        // is reported against the name attribute as InvalidAttributeValue.
                        attributeToSet = sourceRoot.OwnerDocument.CreateAttribute(nameAttribute.Value);
                    }
                    catch (XmlException ex)
                    {
                        var exception = new XmlModifierException(InvalidAttributeValueErrorKey, ex) { Attribute = nameAttribute, Element = instructionNode };
                        throw exception;
                    }

                    // A new attribute goes after the element's existing attributes.
                    elementToChangeAttribute.Attributes.Append(attributeToSet);
                }

                attributeToSet.Value = valueAttribute.Value;
            }
            catch (ArgumentException exception)
            {
                // An ArgumentException while creating, appending or assigning is reported as
                // UnableToSetAttribute, pointing at the value attribute.
                throw new XmlModifierException(UnableToSetAttributeErrorKey, exception) { Attribute = valueAttribute, Element = instructionNode };
            }
        }

        /// <summary>
        /// Removes the element matched by xpath. Unlike the other handlers, it checks for extra
        /// child content before selecting. It treats an xpath that matches nothing as already
        /// satisfied, so repeating the same removal succeeds.
        /// </summary>
        private static void DoRemoveElement(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var xpathAttributeProperties = new AttributeProperties
            {
                CanBeEmpty = false,
                Optional = false,
                IsXpath = true
            };

            var attributeNameProperties = new Dictionary<string, AttributeProperties>
                                          {
                                              {XpathAttributeName, xpathAttributeProperties}
                                          };

            var attributes = GetAttributes(instructionNode, attributeNameProperties);

            var xpathAttribute = (XmlAttribute)attributes[XpathAttributeName];

            if (instructionNode.ChildNodes.Count != 0)
            {
                throw new XmlModifierException(ExtraElementsFoundErrorKey){Attribute = xpathAttribute, Element = instructionNode };
            }

            var elementToRemove = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);

            if (elementToRemove != null)
            {
                if (elementToRemove.NodeType == XmlNodeType.Element)
                {
                    try
                    {
                        // The parent of the document element is the document itself, so an xpath
                        // matching the root removes the whole root element.
                        elementToRemove.ParentNode.RemoveChild(elementToRemove);
                    }
                    catch(ArgumentException exception)
                    {
                        throw new XmlModifierException(UnableToRemoveElementErrorKey, exception) { Attribute = xpathAttribute, Element = instructionNode };
                    }
                }
                else
                {
                    // A match that exists but is not an element still fails.
                    throw new XmlModifierException(NoElementIdentifiedErrorKey){Attribute = xpathAttribute, Element = instructionNode };
                }
            }
        }

        /// <summary>
        /// Adds the single element inside the instruction as a child of the element matched by
        /// xpath, or handles a collision with an existing child. Steps in order: attribute checks,
        /// rejecting before together with after, reading collision, rejecting key with append,
        /// optional ensurexpath, finding the target, probing for an existing child, then either
        /// collision handling or insertion.
        /// </summary>
        private static void DoAddElement(XmlNode sourceRoot, XmlNode instructionNode)
        {
            var xPathAttributeProperties = new AttributeProperties
            {
                CanBeEmpty = false,
                Optional = false,
                IsXpath = true
            };

            var collisionAttributeProperties = new AttributeProperties 
                                      {
                                          CanBeEmpty = false,
                                          Optional = true,
                                          IsXpath = false
                                      };

            var keyAttributeProperties = new AttributeProperties 
                                              {
                                                  CanBeEmpty = false,
                                                  Optional = true,
                                                  IsXpath = true
                                              };

            var ensureXpathAttributeProperties = new AttributeProperties 
                                          {
                                              CanBeEmpty = false,
                                              Optional = true,
                                              IsXpath = false
                                          };

            var beforeAttributeProperties = new AttributeProperties 
                                      {
                                          CanBeEmpty = false,
                                          Optional = true,
                                          IsXpath = true
                                      };

            var afterAttributeProperties = new AttributeProperties 
                                      {
                                          CanBeEmpty = false,
                                          Optional = true,
                                          IsXpath = true
                                      };

            var attributeNameProperties = new Dictionary<string, AttributeProperties>
                                          {
                                              {XpathAttributeName, xPathAttributeProperties},
                                              {CollisionAttributeName, collisionAttributeProperties},
                                              {KeyAttributeName, keyAttributeProperties},
                                              {EnsurexpathAttributeName, ensureXpathAttributeProperties},
                                              {BeforeAttributeName, beforeAttributeProperties},
                                              {AfterAttributeName, afterAttributeProperties}
                                          };

            var attributes = GetAttributes(instructionNode, attributeNameProperties);

            var xpathAttribute = (XmlAttribute)attributes[XpathAttributeName];
            var keyAttribute = (XmlAttribute)attributes[KeyAttributeName];
            var collisionAttribute = (XmlAttribute)attributes[CollisionAttributeName];
            var ensureXpathAttribute = (XmlAttribute)attributes[EnsurexpathAttributeName];
            var beforeAttribute = (XmlAttribute)attributes[BeforeAttributeName];
            var afterAttribute = (XmlAttribute)attributes[AfterAttributeName];

            // before and after together are rejected outright, before either is evaluated.
            if (beforeAttribute != null && afterAttribute != null)
            {
                throw new XmlModifierException(BeforeAndAfterSpecifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
            }

            string collisionValue;

            try 
            {
                // An absent collision attribute yields error, so by default an existing matching
                // child makes the instruction fail.
                collisionValue = GetCollisionValue(collisionAttribute);
            }
            catch (XmlModifierException ex)
            {
                ex.Element = instructionNode;
                throw;
            }


            // append never compares with an existing child, so a key, whose only use is that
            // comparison, is refused alongside it.
            if (keyAttribute != null && collisionValue.Equals(AppendCollisionValue, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new XmlModifierException(InvalidAttributeValueErrorKey) { Attribute = collisionAttribute, Element = instructionNode };
            }

            if (ensureXpathAttribute != null)
            {
                bool ensureXpath;

                if (bool.TryParse(ensureXpathAttribute.Value, out ensureXpath))
                {
                    if (ensureXpath)
                    {
                        try
                        {
                            EnsureXPath(sourceRoot, xpathAttribute.Value);
                        }
                        catch (XmlModifierException ex)
                        {
                            ex.Element = instructionNode;
                            throw;
                        }
                    }
                }
                else
                {
                    throw new XmlModifierException(InvalidAttributeValueErrorKey) { Attribute = ensureXpathAttribute, Element = instructionNode };
                }
            }

            var elementToAddTo = sourceRoot.OwnerDocument.SelectSingleNode(xpathAttribute.Value);

            if (elementToAddTo == null || elementToAddTo.NodeType != XmlNodeType.Element)
            {
                var exception = new XmlModifierException(NoElementIdentifiedErrorKey) { Attribute = xpathAttribute, Element = instructionNode };
                throw exception;
            }

            // The instruction is expected to hold one element child as the template. A second
            // element throws ExtraElementsFound, while text and comments beside it are ignored.
            var contentNode = CheckAndGetFirstElement(instructionNode);

            string elementXpath;

            // The probe searches elementToAddTo's direct children for one with the template's
            // local name and, when a key is given, the same key attribute value. Example: template
            // <add name="x"/> with key="name" gives *[local-name()='add'][@name='x']. A value such
            // as it's is wrapped in double quotes instead, giving [@name="it's"].
            if (keyAttribute != null)
            {
                var keyAttributeToUse = contentNode.Attributes != null ? contentNode.Attributes[keyAttribute.Value] : null;

                if (keyAttributeToUse != null)
                {
                    elementXpath = keyAttributeToUse.Value.Contains("'") ? string.Format(@"*[local-name()='{0}'][@{1}=""{2}""]", contentNode.LocalName, keyAttribute.Value, keyAttributeToUse.Value) : string.Format("*[local-name()='{0}'][@{1}='{2}']", contentNode.LocalName, keyAttribute.Value, keyAttributeToUse.Value);
                }
                else
                {
                    // The key must name an attribute that the template itself carries.
                    var exception = new XmlModifierException(NoSuchAttributeErrorKey) { Attribute = keyAttribute, Element = instructionNode };
                    throw exception;
                }

            }
            else
            {
                // Without a key, any existing child with the same local name counts as a
                // collision, whatever its attributes.
                elementXpath = string.Format("*[local-name()='{0}']", contentNode.LocalName);
            }

            XmlNode elementToUpdate;

            try
            {
                elementToUpdate = elementToAddTo.SelectSingleNode(elementXpath);
            }
            catch (XPathException exception)
            {
                // A key value containing both kinds of quote gives an expression that fails to
                // parse; it surfaces here as NoElementIdentified carrying the generated
                // expression.
                throw new XmlModifierException(NoElementIdentifiedErrorKey, exception) { AttributeName = XpathAttributeName, AttributeValue = elementXpath, Element = instructionNode };
            }

            if (elementToUpdate != null)
            {
                switch (collisionValue)
                {
                    case IgnoreCollisionValue:
                        return;
                    case ErrorCollisionValue:
                        {
                            // This error points at the existing element in the source rather than
                            // at the instruction.
                            throw new XmlModifierException(ElementAlreadyExistsErrorKey) { Attribute = xpathAttribute, Element = elementToUpdate };
                        }
                    case OverwriteCollisionValue:

                        try
                        {
                            // overwrite keeps the existing element in its place but replaces all
                            // its attributes and its inner content with the template's.
                            SetElementContent(elementToUpdate, contentNode);
                        }
                        catch (Exception exception)
                        {
                            throw new XmlModifierException(UnableToAddElementErrorKey, exception) { Attribute = xpathAttribute, Element = instructionNode };
                        }

                        return;
                }
            }

            // Reached when no matching child exists, or when collision is append, which has no
            // case above and so always adds another element.
            try
            {
                var newElement = CreateNewElement(elementToAddTo, contentNode);

                if (beforeAttribute != null)
                {
                    // before and after are evaluated relative to elementToAddTo, so a plain name
                    // such as item means one of its children. InsertBefore and InsertAfter need
                    // the match to be a direct child, and any other match fails in those calls.
                    var relativeElement = elementToAddTo.SelectSingleNode(beforeAttribute.Value);

                    if (relativeElement == null)
                    {
                        // Thrown inside the try, so the catch below turns it into the inner
                        // exception of an UnableToAddElement error.
                        throw new XmlModifierException(NoRelativeElementIdentifiedErrorKey){Attribute = beforeAttribute, Element = instructionNode };
                    }

                    elementToAddTo.InsertBefore(newElement, relativeElement);
                }
                else if (afterAttribute != null)
                {
                    var relativeElement = elementToAddTo.SelectSingleNode(afterAttribute.Value);

                    if (relativeElement == null)
                    {
                        throw new XmlModifierException(NoRelativeElementIdentifiedErrorKey){Attribute = afterAttribute, Element = instructionNode };
                    }

                    elementToAddTo.InsertAfter(newElement, relativeElement);
                }
                else
                {
                    // Without an anchor, the new element becomes the last child.
                    elementToAddTo.AppendChild(newElement);
                }
            }
            catch (Exception exception)
            {
                throw new XmlModifierException(UnableToAddElementErrorKey, exception) { Attribute = xpathAttribute, Element = instructionNode };
            }
        }

        /// <summary>
        /// Returns the only element child of the node, skipping text, comments and other node
        /// types, or null when there is none; a second element throws ExtraElementsFound.
        /// </summary>
        private static XmlNode CheckAndGetFirstElement(XmlNode parentNode)
        {
            var childNodes = parentNode.ChildNodes;
            XmlNode firstElement = null;

            foreach (var node in childNodes)
            {
                if (((XmlNode) node).NodeType == XmlNodeType.Element)
                {
                    if (firstElement == null)
                    {
                        firstElement = (XmlNode) node;
                    }
                    else
                    {
                        var exception = new XmlModifierException(ExtraElementsFoundErrorKey);
                        exception.SetElementAndAttribute(parentNode, XpathAttributeName);
                        throw exception;
                    }
                }
            }

            return firstElement;
        }

        /// <summary>
        /// Defaults to error when the attribute is absent and otherwise accepts only the four exact
        /// values. Matching is case-sensitive, so Overwrite fails with InvalidAttributeValue. The
        /// exception carries only the attribute, and the caller adds the instruction element.
        /// </summary>
        private static string GetCollisionValue(XmlAttribute collisionAction)
        {
            var collisionValue = collisionAction == null ? ErrorCollisionValue : collisionAction.Value;

            switch (collisionValue)
            {
                case OverwriteCollisionValue: 
                case IgnoreCollisionValue: 
                case ErrorCollisionValue:
                case AppendCollisionValue:
                    return collisionValue;
                default:
                    {
                        throw new XmlModifierException(InvalidAttributeValueErrorKey) { Attribute = collisionAction };
                    }

            }
        }

        /// <summary>
        /// Checks an instruction's attributes against the expected table and returns those present
        /// in a Hashtable keyed by local name. An absent optional attribute has no entry, so
        /// callers' casts of the lookup yield null. Each expected name runs through three checks in
        /// turn: missing and required fails with AttributeMissing; empty where not allowed fails
        /// with InvalidAttributeValue; a non-empty XPath value must compile. Expected names are
        /// checked before unknown ones, so a missing required attribute is reported first.
        /// </summary>
        private static Hashtable GetAttributes(XmlNode xmlNode, Dictionary<string, AttributeProperties> expectedAttrNames)
        {
            var attrs = new Hashtable();

            var attributes = xmlNode.Attributes;

            foreach (var attrName in expectedAttrNames)
            {
                var attr = attributes != null ? attributes[attrName.Key] : null;

                if (attr == null)
                {
                    if (!attrName.Value.Optional)
                    {
                        throw new XmlModifierException(MissingAttributeErrorKey) { Element = xmlNode, AttributeName = attrName.Key };
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(attr.Value))
                    {
                        if (!attrName.Value.CanBeEmpty)
                        {
                            throw new XmlModifierException(InvalidAttributeValueErrorKey) { Element = xmlNode, Attribute = attr };
                        }
                    }
                    else if (attrName.Value.IsXpath)
                    {
                        try
                        {
                            // Compiling checks syntax only; whether the expression matches
                            // anything is decided later by the caller.
                            XPathExpression.Compile(attr.Value);
                        }
                        catch (XPathException ex)
                        {
                            throw new XmlModifierException(InvalidAttributeValueErrorKey, ex) { Element = xmlNode, Attribute = attr  };
                        }
                    }

                    attrs[attr.LocalName] = attr;
                }
            }

            // Any attribute whose local name is outside the table fails with UnexpectedAttribute,
            // so a misspelt attribute name stops the instruction rather than being skipped.
            if (attributes != null)
            {
                foreach (XmlAttribute attr in attributes)
                {
                    if (!expectedAttrNames.ContainsKey(attr.LocalName))
                    {
                        throw new XmlModifierException(UnexpectedAttributeErrorKey) { Element = xmlNode, Attribute = attr  };
                    }
                }
            }

            return attrs;
        }

        /// <summary>
        /// Creates any missing elements along a slash-separated path so that a later selection of
        /// that path finds an element. Predicates and axes are refused. Empty segments are dropped,
        /// so /config/app, config/app and config//app all give the steps config and app. Example:
        /// on a document whose root is &lt;config/&gt;, config is found, then app is missing under
        /// it and is appended as a new empty child.
        /// </summary>
        private static void EnsureXPath(XmlNode sourceRoot, string xPath)
        {
            if (xPath.Contains("[") || xPath.Contains("::"))
            {
                var exception = new XmlModifierException(InvalidAttributeValueErrorKey) { AttributeName = XpathAttributeName, AttributeValue = xPath };
                throw exception;
            }

            var parts = xPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            XmlNode currentNode = sourceRoot.OwnerDocument;

            foreach (var part in parts)
            {
                // Each step is selected relative to the node reached so far, starting at the
                // document node, and only the first match is followed.
                var foundNode = currentNode.SelectSingleNode(part);

                if (foundNode == null)
                {
                    // The segment text is used directly as the new element's name.
                    foundNode = currentNode.OwnerDocument.CreateElement(part);
                    currentNode.AppendChild(foundNode);
                }

                currentNode = foundNode;
            }
        }

        /// <summary>
        /// Builds a new element in the target document named by the template's local name, so a
        /// prefix or namespace on the template is not carried over, then fills it through
        /// SetElementContent.
        /// </summary>
        private static XmlNode CreateNewElement(XmlNode sourceRoot, XmlNode contentNode)
        {
            var newElement = sourceRoot.OwnerDocument.CreateElement(contentNode.LocalName);

            SetElementContent(newElement, contentNode);

            return newElement;
        }

        /// <summary>
        /// Replaces an element's attributes and children with copies from the template. Attributes
        /// are cleared first so none from the old element survive an overwrite. Children are copied
        /// by reparsing the template's InnerXml in the target, and each attribute is recreated by
        /// local name with its value.
        /// </summary>
        private static void SetElementContent(XmlNode existingNode, XmlNode contentNode)
        {
            existingNode.Attributes.RemoveAll();
            existingNode.InnerXml = contentNode.InnerXml;

            foreach (XmlAttribute attribute in contentNode.Attributes)
            {
                var attributeToAdd = existingNode.OwnerDocument.CreateAttribute(attribute.LocalName);
                attributeToAdd.Value = attribute.Value;

                existingNode.Attributes.Append(attributeToAdd);
            }
        }

        /// <summary>
        /// Writes the document back to its path through the SaveWithRetry extension. Only an
        /// XmlException is wrapped, under the SourceFileSaveFailed key; other exceptions pass
        /// through unchanged.
        /// </summary>
        private static void SaveXmlDocument(XmlDocument source, string sourceXmlFilePath)
        {
            try
            {
                source.SaveWithRetry(sourceXmlFilePath, 5, 100, 2);
            }
            catch (XmlException ex)
            {
                throw new XmlModifierException(XmlSaveFailedErrorKey, ex);
            }
        }

        /// <summary>
        /// Loads into an XmlDocumentWithLineInfo so node locations can be looked up wherever the
        /// load recorded them. Any exception, such as a missing file or malformed XML, becomes
        /// XmlLoadFailed with the cause as inner exception.
        /// </summary>
        private static XmlDocument GetXmlDocument(string xmlFilePath)
        {
            try
            {
                var document = new XmlDocumentWithLineInfo();

                document.Load(xmlFilePath);
                
                return document;
            }
            catch (Exception ex)
            {
                throw new XmlModifierException(XmlLoadFailedErrorKey, ex);
            }
        }

        private static IEnumerable<XmlNode> ToEnumeration(XmlNodeList nodeList)
        {
            return nodeList.Cast<XmlNode>();
        }

        /// <summary>
        /// Describes one expected instruction attribute for GetAttributes: Optional allows it to be
        /// absent, CanBeEmpty allows an empty value, and IsXpath requires a non-empty value to
        /// compile as XPath. Any flag left unset is false.
        /// </summary>
        struct AttributeProperties
        {
            internal bool Optional { get; set; }
            internal bool CanBeEmpty { get; set; }
            internal bool IsXpath { get; set; }
        };
    }
}
