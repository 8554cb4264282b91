/*
 * Builds IPackage objects from the engine's configuration XML and keeps every one it builds in a
 * single list searched by Id. Registration pairs a compiled XPath expression with a package type;
 * CreateAllPackages runs each expression over the document and instantiates the matching type by
 * reflection. Each constructor receives the CreatePackage method as a CreationMethod delegate, so
 * nested elements and *Ref references go through the same cache, and an Id already built, compared
 * case-insensitively, returns the existing object instead of a second one.
 */
namespace Obrotro.Velbelia.Package {
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.Velbelia.Common;

    public class PackageFactory : IPackageFactory {
        private const string NamespaceExport = "http://www.obrotro.com/velbelia/velbelia-1.0";
        private static Dictionary<string, Type> _factoryMap;
        /// <summary>
        /// Static, so it is shared by all factory instances; each constructor replaces it with a
        /// fresh map holding only the built-in registrations.
        /// </summary>
        private static Dictionary<XPathExpression, Type> _compiledMap;
        private IVelbeliaEngine _engine;
        private XmlNamespaceManager _manager;
        private List<IPackage> allPackages = new List<IPackage>();

        public PackageFactory(IVelbeliaEngine engine) {
            _engine = engine;
            _manager = new XmlNamespaceManager(engine.Configuration.NameTable);
            _manager.AddNamespace("x", NamespaceExport);
            _factoryMap = new Dictionary<string, Type>();
            _compiledMap = new Dictionary<XPathExpression, Type>();

            // Built-in mappings from element shape to type; others arrive later through Register,
            // e.g. from provide_pkg_types listeners.
            Register("//x:Package[@Type='msi']", typeof(MsiPackage));
            Register("//x:Package[@Type='exe']", typeof(ExePackage));
            Register("//x:Package[@Type='test']", typeof(BasicPackage));

            Register("//x:PackageGroup", typeof(PackageGroup));
          
            Register("//x:Prerequisite[@Type='info']", typeof(InfoPrerequisite));
            Register("//x:Prerequisite[@Type='role']", typeof(RolePrerequisite));
            Register("//x:Prerequisite[@Type='package']", typeof(DeployablePrerequisite));
        }

        public void CreateAllPackages() {
            XPathNavigator nav = _engine.Configuration.CreateNavigator();
            // Expressions are visited in dictionary enumeration order; a node already built while
            // constructing an earlier parent, or matched by two expressions, is found by Id and
            // not created again.
            foreach(var entry in _compiledMap) {
                foreach (XPathNavigator node in nav.Select(entry.Key)) {
                    CreatePackage(entry.Value, node, _engine);
                }
            }
        }
        public void Register(string xpathExp, Type type) {
            // Types that do not implement IPackage are dropped without error.
            if (!typeof(IPackage).IsAssignableFrom(type)) {
                return;
            }
            _compiledMap.Add(XPathExpression.Compile(xpathExp, _manager), type);
        }
        public IPackage CreatePackage(XPathNavigator node) {
            return CreatePackage(node, _engine);
        }
        public IPackage CreatePackage(XPathNavigator node, IVelbeliaEngine engine) {
            if (node == null) {
                throw new ArgumentNullException("node", "Cannot create a package from a null element.");
            }

            // Works on a clone so Dereference and attribute reads do not move the caller's
            // navigator.
            XPathNavigator nodeCopy = node.Clone();
            string id = nodeCopy.GetAttribute("Id", "");
            IPackage package = null;
            // A reference carries the same Id as its target, so an already-built target is
            // returned before any document lookup.
            if (Exists(id)) {
                return GetPackage(id);
            }
            if (IsReference(nodeCopy)) {// Need to do this for nested packages/packagegroups
                nodeCopy = Dereference(nodeCopy);
            }

            // The first matching expression decides the type; when none matches, null is returned.
            foreach (KeyValuePair<XPathExpression, Type> pkgEntry in _compiledMap) {
                if (nodeCopy.Matches(pkgEntry.Key)) {
                    package = CreatePackage(pkgEntry.Value, nodeCopy, engine);
                    break;
                }
            }
            return package;
        }
        private IPackage CreatePackage(Type typeToCreate, XPathNavigator node, IVelbeliaEngine engine) {
            string id = node.GetAttribute("Id", "");
            if (Exists(id)) {
                return GetPackage(id);
            }
            try {
                // Constructors are invoked with (engine, node, create) and may call create for
                // their child elements.
                CreationMethod create = new CreationMethod(CreatePackage);
                IPackage package = (IPackage)Activator.CreateInstance(typeToCreate,
                    new object[] { engine, node, create });
                // Saved only after the constructor returns, so children built during construction
                // enter the list before their parent.
                Save(package);
                return package;
            } catch (System.Reflection.TargetInvocationException tie) {
                // VelbeliaException from a constructor is rethrown unwrapped. Other failures are
                // wrapped with the element name and Id.
                if (tie.InnerException is VelbeliaException) {
                    throw tie.InnerException;
                }
                else {
                    throw new VelbeliaException(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                        "Failed to initialize from node <{0} Id=\"{1}\">.", node.Name, id), tie); 
                }
            }
        }

        public bool Exists(string id) {
            // Ids compare after ToLower, so 'Pkg' and 'PKG' name the same package; the search is
            // linear over all packages.
            return null != allPackages.Find(delegate(IPackage o) { return o.Id.ToLower() == id.ToLower(); });
        }

        public IPackage GetPackage(string id) {
            return allPackages.Find(delegate(IPackage o) {
                return o.Id.ToLower() == id.ToLower();
            });
        }

        public IEnumerable<IPackage> GetPackageWhere(Predicate<IPackage> matches) {
            // The filter runs lazily on each enumeration, so packages added afterwards are
            // included.
            return allPackages.Where(o => matches(o));
        }

        private void Save(IPackage pg) {
            allPackages.Add(pg);
        }
        #region Private Methods
        private static bool IsReference(XPathNavigator nav) {
            // Any element name ending in 'Ref', in any case, is treated as a reference.
            return nav.Name.EndsWith("Ref", StringComparison.OrdinalIgnoreCase);
        }
        private XPathNavigator Dereference(XPathNavigator nav) {
            //This is a little backwards. We --know-- the node we need to find,
            //because <FooRef> always tranlsates to <Foo>. Select the document
            //node (i.e. everything), then go after the node with the right ID.
            XPathNavigator baseNav = nav.SelectSingleNode("/*");
            string refName = nav.Name;
            // Strips the three-character suffix: <PackageGroupRef Id='G'> becomes the query
            // //x:PackageGroup[@Id='G'].
            string name = refName.Substring(0, refName.Length - 3);
            string id = nav.GetAttribute("Id", "");

            string xpathQuery = string.Format(
                CultureInfo.InvariantCulture,
                "//x:{0}[@Id='{1}']", name, id);

            XPathNavigator refNav = baseNav.SelectSingleNode(
                xpathQuery, _manager);
            // A dangling reference is reported with both element names and the Id.
            if (refNav == null) {
                throw new VelbeliaException(
                    string.Format(CultureInfo.InvariantCulture,
                    "<{0}> referenced by '<{1} Id=\"{2}\">' could not be found.",
                    name, refName, id));
            }
            return refNav;
        }
        #endregion
    }
}
