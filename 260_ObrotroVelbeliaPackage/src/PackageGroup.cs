/*
 * Represents a package containing other packages listed under a Contains child, sorted into
 * mandatory, default and optional members. The constructor parses the element's base data,
 * requirements, excludes and members through the factory's create delegate, then builds a
 * PackageSelectMgr whose Enabled and Disabled events drive IsEnabled. Member lists are filtered by
 * each member's Condition on every read, and Requires merges the group's own requirements with
 * those of its mandatory and currently enabled members.
 */
namespace Obrotro.Velbelia.Package {
    using System.Collections;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Xml.XPath;
    using System.Linq;
    using Obrotro.Velbelia.Common;

    public class PackageGroup : PackageBase, IPackageGroup {
        #region Fields
        /// <summary>
        /// Holds every member in the order mandatory, default, optional, not document order.
        /// </summary>
        private List<IPackage> _allSubs;
        private List<IPackage> _mandatorySubs;
        private List<IPackage> _defaultSubs;
        private List<IPackage> _optionalSubs;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Read from the IsStrict attribute; true when the attribute is absent.
        /// </summary>
        public bool IsStrict { get; protected set; }
        /// <summary>
        /// Recomputed on every read. Mandatory members contribute requirements whether enabled or
        /// not, default and optional members only while enabled, and duplicates are skipped by
        /// List.Contains using each package's equality.
        /// </summary>
        public override Collection<IPackage> Requires {
            get {
                List<IPackage> allRequired = new List<IPackage>();
                allRequired.AddRange(base.Requires);

                foreach (IPackage mandatory in _mandatorySubs) {
                    AddUniqueRange(allRequired, mandatory.Requires);
                }
                foreach (IPackage subPackage in _defaultSubs.Where(o => o.IsEnabled)) {
                    AddUniqueRange(allRequired, subPackage.Requires);
                }
                foreach (IPackage subPackage in _optionalSubs.Where(o => o.IsEnabled)) {
                    AddUniqueRange(allRequired, subPackage.Requires);
                }
                return new Collection<IPackage>(allRequired);
            }
        }
        /// <summary>
        /// Appends items not yet in the list, keeping first-seen order; each Contains check is
        /// linear, so the merge grows quadratically.
        /// </summary>
        private static void AddUniqueRange<T>(List<T> list, IEnumerable<T> source) {
            foreach (T item in source) {
                if (!list.Contains(item)) {
                    list.Add(item);
                }
            }
        }
        public Collection<IPackage> SubPackages {
            get {
                // Condition is evaluated at access time, so the result follows current property
                // values and a new collection is returned each time.
                return new Collection<IPackage>(_allSubs.Where(p =>
                    Expression.EvaluateCondition(p.Condition)).ToList());
            }
        }
        public Collection<IPackage> RequiredSubPackages {
            get {
                return new Collection<IPackage>(_mandatorySubs.Where(p => 
                    Expression.EvaluateCondition(p.Condition)).ToList());
            }
        }
        public Collection<IPackage> DefaultSubPackages {
            get {
                return new Collection<IPackage>(_defaultSubs.Where(p =>
                    Expression.EvaluateCondition(p.Condition)).ToList());
            }
        }
        public Collection<IPackage> OptionalSubPackages {
            get {
                return new Collection<IPackage>(_optionalSubs.Where(p =>
                    Expression.EvaluateCondition(p.Condition)).ToList());
            }
        }
        #endregion Properties

        /// <summary>
        /// Runs once, before the first PackageGroup is created, adding these element names to
        /// KnownElements.
        /// </summary>
        static PackageGroup() {
            KnownElements.Add("PackageGroup");
            KnownElements.Add("Role");
            KnownElements.Add("Feature");
        }
        public PackageGroup(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
            : base(engine, node, create) {
            // Each parse step gets its own clone because the steps move the navigator, e.g.
            // ParseSubPackages moves into Contains.
            ParseXml(node.Clone());
            ParseRequiredPackages(node.Clone(), create);
            ParseExcludes(node.Clone(), create);
            ParseSubPackages(node.Clone(), create);

            // Created after members are parsed; IsEnabledByDefault reads a clone of the element.
            SelectMgr = new PackageSelectMgr(this, IsEnabledByDefault(node.Clone()));
            // The handlers keep IsEnabled in step with later selection changes, and the check
            // below applies the initial state.
            SelectMgr.Enabled += delegate(object sender, EventArgs args) { IsEnabled = true; };
            SelectMgr.Disabled += delegate(object sender, EventArgs args) { IsEnabled = false; };

            if (SelectMgr.IsEnabled) {
                IsEnabled = true;
            }

            IsStrict = GetAttribute<bool>(node, "IsStrict", true);
        }

        protected void ParseXml(XPathNavigator nav) {
            base.ParseXml(nav);
        }

        protected void ParseRequiredPackages(XPathNavigator nav, CreationMethod create) {
            base.ParseRequiredPackages(nav, create);
        }
        protected void ParseSubPackages(XPathNavigator nav, CreationMethod create) {
            _allSubs = new List<IPackage>();
            _mandatorySubs = new List<IPackage>();
            _defaultSubs = new List<IPackage>();
            _optionalSubs = new List<IPackage>();

            // Without a Contains child all four lists stay empty.
            if (nav.MoveToChild("Contains", "http://www.obrotro.com/velbelia/velbelia-1.0")) {
                foreach (XPathNavigator childNode in
                    nav.SelectChildren(XPathNodeType.Element)) {
                    // Mandatory members record this group in their Dependents.
                    if (IsRequired(childNode)) {
                        IPackage pkg = create(childNode, Engine);
                        pkg.Dependents.Add(this);
                        _mandatorySubs.Add(pkg);
                    }
                    else if (IsDefault(childNode)) {
                        _defaultSubs.Add(create(childNode, Engine));
                    }
                    else {
                        // Required='false' without Default='true' lands here, while
                        // Required='false' with Default='true' goes to the default list.
                        _optionalSubs.Add(create(childNode, Engine));
                    }
                }
            }
            _allSubs.AddRange(_mandatorySubs);
            _allSubs.AddRange(_defaultSubs);
            _allSubs.AddRange(_optionalSubs);
        }

        private static bool IsRequired(XPathNavigator node) {
            // An element without a Required attribute counts as mandatory.
            bool isRequired = true;
            if (node.MoveToAttribute("Required", string.Empty)) {
                isRequired = node.ValueAsBoolean;
                // Moving back to the element matters because the same navigator is then checked by
                // IsDefault and passed to create.
                node.MoveToParent();
            }
            return isRequired;
        }

        private static bool IsDefault(XPathNavigator node) {
            // Consulted only for members with Required='false'; absence means optional.
            bool isDefault = false;
            if (node.MoveToAttribute("Default", string.Empty)) {
                isDefault = node.ValueAsBoolean;
                node.MoveToParent();
            }
            return isDefault;
        }

        private static T GetAttribute<T>(XPathNavigator node,
            string attributeName,
            T defaultValue) {
            T value = defaultValue;
            if (node.MoveToAttribute(attributeName, string.Empty)) {
                // ValueAs converts the attribute text to T and throws if it cannot, e.g.
                // IsStrict='yes' for bool.
                value = (T)node.ValueAs(typeof(T));
                // Returns to the element so the caller's navigator is left where it was.
                node.MoveToParent();
            }
            return value;
        }
    }
}
