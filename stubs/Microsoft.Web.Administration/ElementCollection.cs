// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The child elements of one name under a parent element, as objects of the collection's kind.
    /// </summary>
    public abstract class ElementCollection<T> : IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string elementName;
        private readonly Func<XElement, T> wrap;

        internal ElementCollection(XElement parent, string elementName, Func<XElement, T> wrap)
        {
            Parent = parent;
            this.elementName = elementName;
            this.wrap = wrap;
        }

        internal XElement Parent { get; private set; }

        public int Count
        {
            get { return Parent.Elements(elementName).Count(); }
        }

        public T this[int index]
        {
            get { return wrap(Parent.Elements(elementName).ElementAt(index)); }
        }

        public void RemoveAt(int index)
        {
            Parent.Elements(elementName).ElementAt(index).Remove();
        }

        public void Remove(T element)
        {
            Parent.Elements(elementName).Where(e => e == element.Element).Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Parent.Elements(elementName).Select(wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal T AddElement(XElement element)
        {
            Parent.Add(element);
            return wrap(element);
        }
    }
}
