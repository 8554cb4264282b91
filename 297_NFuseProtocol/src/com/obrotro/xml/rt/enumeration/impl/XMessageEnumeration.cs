/*
 * Turns a message into a forward-only series of XmlElements by walking its descriptors lazily, so
 * field getters run only as far as the next element. Nested messages and arrays become collection
 * elements whose children are again lazy iterators, walked by a fresh XMessageEnumeration each
 * time XMessageElement.getEnumeration is called. Any exception from a getter or cast surfaces as
 * XmlEnumerationException, from the constructor for the first element and from getNextElement for
 * later ones.
 */
namespace com.obrotro.xml.rt.enumeration.impl {
    using System;
    using System.Collections.Generic;
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;

    /// <summary>
    /// Walks the fields of a message that hold a value, in the order of its descriptors, as
    /// XmlElements: strings, ints and bools as values, nested messages and arrays as collections.
    /// </summary>
    public class XMessageEnumeration : XmlEnumeration {
        private readonly IEnumerator<XmlElement> elements;
        private bool hasNext;

        public XMessageEnumeration(XmlMessage message) : this(ElementsOf(message)) {
        }

        internal XMessageEnumeration(IEnumerable<XmlElement> elements) {
            this.elements = elements.GetEnumerator();
            // Priming here lets hasMoreElements answer without side effects, but already runs the
            // getters up to the first field that yields.
            hasNext = Advance();
        }

        public bool hasMoreElements() {
            return hasNext;
        }

        public XmlElement getNextElement() {
            if (!hasNext) {
                throw new InvalidOperationException("No more elements");
            }
            // Current is read before advancing, so a getter failing on the following field throws
            // from the call that would have returned this element.
            XmlElement current = elements.Current;
            hasNext = Advance();
            return current;
        }

        private bool Advance() {
            try {
                return elements.MoveNext();
            } catch (Exception e) {
                throw new XmlEnumerationException("Reading a message field failed", e);
            }
        }

        /// <summary>
        /// Int and bool fields always yield; string, struct and array fields yield only when
        /// non-null, so an empty string or empty array still appears. Other field types yield
        /// nothing.
        /// </summary>
        private static IEnumerable<XmlElement> ElementsOf(XmlMessage message) {
            foreach (FieldDescriptor field in message.Fields) {
                string tag = field.XmlTag;
                switch (field.FieldType) {
                    case FieldType.UM_INT:
                        yield return new XMessageElement(tag, message.getIntField(tag), null);
                        break;
                    case FieldType.UM_BOOL:
                        yield return new XMessageElement(tag, message.getBooleanField(tag), null);
                        break;
                    case FieldType.UM_STRING:
                        object text = message.getObjectField(tag);
                        if (text != null) {
                            yield return new XMessageElement(tag, text, null);
                        }
                        break;
                    case FieldType.UM_STRUCT:
                        var child = (XmlMessage)message.getObjectField(tag);
                        if (child != null) {
                            yield return new XMessageElement(tag, null, ElementsOf(child));
                        }
                        break;
                    // Array covariance lets arrays such as TValue[] pass this cast.
                    case FieldType.UM_ARRAY_STRUCT:
                        var children = (XmlMessage[])message.getObjectField(tag);
                        if (children != null) {
                            yield return new XMessageElement(tag, null, ChildrenOf(tag, children));
                        }
                        break;
                    case FieldType.UM_ARRAY_STRING:
                        var texts = (string[])message.getObjectField(tag);
                        if (texts != null) {
                            yield return new XMessageElement(tag, null, TextsOf(tag, texts));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Every entry takes the array field's tag and null entries are skipped: an array [a, null,
        /// b] gives two elements.
        /// </summary>
        private static IEnumerable<XmlElement> ChildrenOf(string tag, XmlMessage[] children) {
            foreach (XmlMessage child in children) {
                if (child != null) {
                    yield return new XMessageElement(tag, null, ElementsOf(child));
                }
            }
        }

        private static IEnumerable<XmlElement> TextsOf(string tag, string[] texts) {
            foreach (string text in texts) {
                if (text != null) {
                    yield return new XMessageElement(tag, text, null);
                }
            }
        }
    }
}
