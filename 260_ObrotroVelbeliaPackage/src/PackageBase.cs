/*
 * Gives XML-described installer packages a common base. ParseXml reads the shared fields through
 * PackageInfo, registers the Id in the engine's property store and resets the install state. After
 * that, a subclass can parse the Requires and Excludes children into linked packages built by a
 * CreationMethod. Selection (IsEnabled) and install state are not held in fields; they are read
 * from and written to Engine.PropertyStore under keys derived from Id. IsExcluded is kept locally
 * and recomputed from PropertyChanged events of the excluded packages. Enable, Disable and their
 * Can checks are forwarded to a PackageSelectMgr that a subclass assigns, and ParseXml must run
 * before ParseRequiredPackages, which needs the namespace manager it creates.
 */
using System;
using System.Xml;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using System.Xml.XPath;
using Obrotro.Velbelia.Package.WindowsInstaller;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Base for packages backed by a velbelia XML element. Selection and install state live in the
    /// engine's property store keyed by Id, so a package with the same Id shares that state.
    /// </summary>
    public abstract class PackageBase : IPackage, INotifyPropertyChanged
    {
        /// <summary>
        /// Prefix bound in Manager to the package element's own namespace, used in the XPath query
        /// built by ParseRequiredPackages.
        /// </summary>
        protected const string Prefix = "x";
        /// <summary>
        /// Format for the store key written by ValidateAndStoreId; Id "A" gives the key
        /// "Packages.A".
        /// </summary>
        protected const string PackageKey = "Packages.{0}";

        /// <summary>
        /// Element names ParseXml accepts; being static, the list is shared by every package type.
        /// </summary>
        static List<string> _knownElements = new List<string>();

        #region Constructors
        /// <summary>
        /// Only checks node and create and stores engine; parsing is left to the subclass, which
        /// calls ParseXml and the other SDK helpers.
        /// </summary>
        protected PackageBase(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
        {
            if (node == null || create == null)
            {
                throw new ArgumentNullException("node", "This package does not accept null arguments.");
            }
            
            // Gives Constraints a non-null empty value until ParseXml replaces it with the parsed
            // list.
            Constraints = new Collection<Common.PackageConstraint>();

            Engine = engine;
        }
        #endregion

        #region IPackage
        public IVelbeliaEngine Engine { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; protected set; }
        public string DisplayName { get; protected set; }
        public string Condition { get; protected set; }
        public string HelpText { get; protected set; }
        public string Notes { get; protected set; }

        public bool IsEnabled
        {
            get { return Engine.PropertyStore.GetBool(PackagePropertyKeys.IsEnabled(Id)); }
            // Always writes the value as "True"/"False" text, but logs and raises PropertyChanged
            // only when it differs from the stored value read first; packages that exclude this
            // one react to that event through AddExclusion.
            protected set
            {
                bool currentValue = Engine.PropertyStore.GetBool(PackagePropertyKeys.IsEnabled(Id));
                Engine.PropertyStore[PackagePropertyKeys.IsEnabled(Id)] = value.ToString();
                if (currentValue != value)
                {
                    VelbeliaLog.Instance.Write(LogCategory.General, @"{0} : Selected = {1}", new object[] { Id, value });
                    OnPropertyChanged(@"IsEnabled");
                }
            }
        }

        private bool _isExcluded;
        /// <summary>
        /// Kept in a field rather than the store and set by the handlers AddExclusion attaches; it
        /// raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsExcluded
        {
            get
            {
                return _isExcluded;
            }
            protected set
            {
                _isExcluded = value;
                OnPropertyChanged("IsExcluded");
                
            }
        }

        public PackageState InstallState
        {
            get { return Engine.PropertyStore.GetState(PackagePropertyKeys.State(Id)); }
            // Same pattern as IsEnabled: the enum name is stored as text, and the log entry and
            // event happen only on a real change.
            set
            {
                PackageState currentValue = Engine.PropertyStore.GetState(PackagePropertyKeys.State(Id));
                Engine.PropertyStore[PackagePropertyKeys.State(Id)] = value.ToString();

                if (currentValue != value)
                {
                    VelbeliaLog.Instance.Write(LogCategory.General, @"{0} : State = {1}", new object[] { Id, value });
                    OnPropertyChanged(@"InstallState");
                }
            }
        }

        private List<IPackage> _requires = new List<IPackage>();
        /// <summary>
        /// Each collection getter wraps the current private list in a new Collection, which does
        /// not copy it; reparsing replaces the list, so a wrapper fetched earlier keeps pointing at
        /// the old one.
        /// </summary>
        public virtual System.Collections.ObjectModel.Collection<IPackage> Requires
        {
            get { return new Collection<IPackage>(_requires); }
        }

        private List<IPackage> _excludes = new List<IPackage>();
        public virtual Collection<IPackage> Excludes
        {
            get { return new Collection<IPackage>(_excludes); }
        }

        private List<IPackage> _dependents = new List<IPackage>();
        public virtual Collection<IPackage> Dependents
        {
            get { return new Collection<IPackage>(_dependents); }
        }

        /// <summary>
        /// Called by ParseRequiredPackages on each required package so it records that this package
        /// depends on it; duplicates are not checked.
        /// </summary>
        public void AddDependent(IPackage p)
        {
            _dependents.Add(p);
        }

        public Collection<PackageConstraint> Constraints { get; protected set; }

        /// <summary>
        /// SelectMgr is not assigned in this class, so a subclass must set it before these four
        /// methods are used.
        /// </summary>
        public virtual bool CanEnable()
        {
            return SelectMgr.CanEnable();
        }

        public virtual bool CanDisable()
        {
            return SelectMgr.CanDisable();
        }

        public virtual bool Enable()
        {
            return SelectMgr.Enable();
        }

        public virtual bool Disable()
        {
            return SelectMgr.Disable();
        }

        /// <summary>
        /// Re-evaluates the install state from the detection string read in ParseXml, passing the
        /// current state to PackageStateManager. It then reassigns IsEnabled from the store;
        /// because the value written equals the value read, this only rewrites the stored text as
        /// "True" or "False" and raises no event.
        /// </summary>
        public virtual void RefreshState()
        {
            //state is not selection-state in this case
            InstallState = PackageStateManager.EvaluateState(_detectionString, InstallState);

            IsEnabled = Engine.PropertyStore.GetBool(PackagePropertyKeys.IsEnabled(Id));
        }

        /// <summary>
        /// Each entry is "1" only when InstallState is exactly that state; any other state, such as
        /// Upgradable, gives the non-"1" text for both.
        /// </summary>
        public virtual Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>
            {
                 {  @"Installed", InstallState == PackageState.AlreadyInstalled ? @"1" : @" 0" },
                 {  @"InstallPaused", InstallState == PackageState.InstallPaused ? @"1" : @" 0" }
            };
        }

        public override string ToString()
        {
            return Id + @" (" + this.GetType().Name + @")";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns a wrapper over the shared static list that ParseXml checks element names
        /// against.
        /// </summary>
        protected static Collection<string> KnownElements
        {
            get { return new Collection<string>(_knownElements); }
        }

        protected PackageSelectMgr SelectMgr { get; set; }

        protected XmlNamespaceManager Manager { get; set; }

        /// <summary>
        /// Virtual and checked for null in ParseXml, so a subclass may set a more specific
        /// PackageInfo first and ParseXml will use it instead of creating a plain one.
        /// </summary>
        protected virtual PackageInfo Info { get; set; }
        #endregion

        #region SDK
        /// <summary>
        /// Order matters here: the element name is checked first, Manager is built before any XPath
        /// query, Id is copied before ValidateAndStoreId checks it, and InstallState is reset last
        /// so the store holds NotInstalled for the new Id.
        /// </summary>
        protected void ParseXml(XPathNavigator nav)
        {
            if (nav == null)
            {
                throw new ArgumentNullException("nav", "Cannot create a package from a null element.");
            }

            // Exact, case-sensitive match on the element's qualified name; an unknown element is
            // rejected before anything is read.
            if (_knownElements.Find(o => o == nav.Name) == null)
            {
                throw new ArgumentException(
                    "Don't know how to handle XML element '" + nav.Name + "'.",
                    "nav");
            }

            // Maps Prefix to the element's own namespace, so prefixed queries match children in
            // whatever namespace the element uses.
            Manager = new XmlNamespaceManager(nav.NameTable);
            Manager.AddNamespace(Prefix, nav.NamespaceURI);

            if (Info == null)
            {
                Info = new PackageInfo(nav);
            }

            Id = Info.Id;
            DisplayName = Info.DisplayName;
            Condition = Info.Condition;
            HelpText = Info.HelpText;
            Notes = Info.Notes;

            Constraints = Info.Constraints;
            _detectionString = Info.DetectionString;

            ValidateAndStoreId();

            InstallState = PackageState.NotInstalled;
        }

        private string _detectionString = "";

        /// <summary>
        /// Rejects a null or empty Id, then records the Id in the store with an empty value under
        /// PackageKey.
        /// </summary>
        private void ValidateAndStoreId()
        {
            if (string.IsNullOrEmpty(Id))
            {
                throw new ArgumentException(@"A package must have a unique Id.");
            }
            
            // write the ID of this package to the property store.
            WriteToPropertyStore(string.Empty, PackageKey, Id);
        }

        /// <summary>
        /// Builds one package per child element of the Requires child, found through Manager, so
        /// ParseXml must have run first. Each created package is told that this package depends on
        /// it, and with no Requires child the list stays empty.
        /// </summary>
        protected void ParseRequiredPackages(XPathNavigator nav, CreationMethod create)
        {
            _requires = new List<IPackage>();

            string xpath = string.Format(CultureInfo.InvariantCulture, @"./{0}:Requires", Prefix);
            var precs = nav.SelectSingleNode(xpath, Manager);

            if (precs == null)
            {
                return;
            }

            foreach (XPathNavigator reqNav in precs.SelectChildren(XPathNodeType.Element))
            {
                var p = create(reqNav, Engine);
                p.AddDependent(this);
                _requires.Add(p);
            }
        }

        /// <summary>
        /// Unlike ParseRequiredPackages, this finds Excludes by a fixed namespace and needs no
        /// Manager; it works on a clone so the caller's navigator does not move.
        /// </summary>
        protected void ParseExcludes(XPathNavigator node, CreationMethod create)
        {
            _excludes = new List<IPackage>();

            var n = node.Clone();
            if (n.MoveToChild(@"Excludes", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                foreach (XPathNavigator excNav in n.SelectChildren(XPathNodeType.Element))
                {
                    var p = create(excNav, Engine);

                    //Record the exclusion information
                    AddExclusion(p);
                }
            }
        }

        /// <summary>
        /// Makes the exclusion mutual and hooks change events. For packages A and B, A adds B and
        /// calls B.AddExclusion(A); B adds A and calls A.AddExclusion(B), which finds B already
        /// listed and stops, so the Contains check ends the recursion.
        /// </summary>
        public void AddExclusion(IPackage package)
        {
            if (!_excludes.Contains(package))
            {
                _excludes.Add(package);

                // set the IsExcluded bits
                IPackage rhs = package;
                PropertyChangedEventHandler propagator = null;
                propagator = (sender, args) =>
                {
                    IPackage p = (IPackage)sender;
                    // When the excluded package becomes enabled, this one is excluded at once;
                    // when it is disabled, this one stays excluded only while some other excluded
                    // package is still enabled.
                    if (args.PropertyName == @"IsEnabled")
                    {
                        if (p.IsEnabled)
                        {
                            IsExcluded = true;
                        }
                        else
                        {
                            IsExcluded = Excludes.Where(e => e.IsEnabled).Count() > 0;
                        }
                    }
                };

                rhs.PropertyChanged += propagator;

                package.AddExclusion(this);
            }
        }

        /// <summary>
        /// Moves the given navigator onto the Default attribute when it exists, so a caller that
        /// keeps using the navigator should pass a clone; a missing attribute gives false.
        /// </summary>
        protected static bool IsEnabledByDefault(XPathNavigator node)
        {
            return node.MoveToAttribute("Default", @"") && node.ValueAsBoolean;
        }

        /// <summary>
        /// Fills keyFormat with args using the invariant culture; a null value is stored as an
        /// empty string.
        /// </summary>
        protected void WriteToPropertyStore(string value, string keyFormat, params object[] args)
        {
            string key = string.Format(CultureInfo.InvariantCulture, keyFormat, args);
            Engine.PropertyStore[key] = value == null ? string.Empty : value;
        }

        /// <summary>
        /// A missing key yields an empty string, so a caller cannot tell it from a stored empty
        /// value without PropertyStoreContains.
        /// </summary>
        protected string GetFromPropertyStore(string keyFormat, params object[] args)
        {
            string key = string.Format(CultureInfo.InvariantCulture, keyFormat, args);
            return Engine.PropertyStore.ContainsKey(key) ? Engine.PropertyStore[key] : string.Empty;
        }

        protected bool PropertyStoreContains(string keyFormat, params object[] args)
        {
            return Engine.PropertyStore.ContainsKey(string.Format(CultureInfo.InvariantCulture, keyFormat, args));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
