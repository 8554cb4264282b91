/*
 * Describes a prerequisite made of a named list of Windows feature ids, built either from a
 * manifest XML element or from plain values. Enable and disable rules rest on two private lists:
 * any enabled excluder blocks enabling, and any enabled dependent blocks disabling. IsEnabled and
 * InstallState raise property-changed notifications only when their value actually changes. Both
 * factories resolve a detector from ServiceLocator, which RefreshState depends on. An instance
 * made with the public constructor alone has no detector.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package.WindowsFeatureManagement.Detectors;

namespace Obrotro.Velbelia.Package.WindowsFeatureManagement
{
    public class WindowsFeaturePrerequisite : PropertyChangedBase, IPrerequisite
    {
        /// <summary>
        /// The "x" prefix must be bound to the manifest namespace by whatever namespace resolver
        /// the caller uses with this expression.
        /// </summary>
        public const string XpathSignature = "//x:" + XmlName;
        private const string XmlName = "WindowsFeaturePrerequisite";
        /// <summary>
        /// Used to find the Features child and its WindowsFeature children during XML parsing.
        /// </summary>
        private const string ManifestNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";
        /// <summary>
        /// Filled only by AddDependent. The enable and disable checks read these private lists, not
        /// the public Dependents and Excludes collections.
        /// </summary>
        private readonly List<IPackage> _dependents = new List<IPackage>();
        private readonly List<IPackage> _excluders = new List<IPackage>();
        private PackageState _state;

        /// <summary>
        /// All collections start empty, so they are never null. Id, DisplayName and the other
        /// strings stay null until a factory sets them.
        /// </summary>
        public WindowsFeaturePrerequisite()
        {
            Constraints = new Collection<PackageConstraint>();
            Dependents = new Collection<IPackage>();
            Excludes = new Collection<IPackage>();
            Features = new List<string>();
            Requires = new Collection<IPackage>();
        }

        // windows feature specific stuffs.
        private IWindowsFeatureDetector Detector;

        #region IPrerequisite Required Properties

        public IList<string> Features
        { get; private set; }

        public string Id
        { get; private set; }

        public string DisplayName
        { get; private set; }

        public string Condition
        { get; private set; }

        public string HelpText
        { get; private set; }

        public string Notes
        { get; private set; }

        private bool _isEnabled;

        /// <summary>
        /// The change check keeps repeated assignments of the same value from raising
        /// notifications.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsExcluded
        { get; private set; }

        public Collection<IPackage> Requires
        { get; private set; }

        public Collection<IPackage> Excludes
        { get; private set; }

        public Collection<IPackage> Dependents
        { get; private set; }

        public Collection<PackageConstraint> Constraints
        { get; private set; }

        /// <summary>
        /// An empty excluder list gives true. The result is logged with the Id at debug level.
        /// </summary>
        public bool CanEnable()
        {
            var result = !_excluders.Any(x => x.IsEnabled);
            VelbeliaLog.Instance.Write(LogCategory.Debug, "WindowsFeaturePrerequsite: {0} CanEnable? {1}", Id, result);
            return result;
        }

        /// <summary>
        /// The check result itself becomes IsEnabled. For example, when an excluder is enabled this
        /// sets IsEnabled to false and returns false, switching off a prerequisite that was already
        /// enabled.
        /// </summary>
        public bool Enable()
        {
            return IsEnabled = CanEnable();
        }

        public bool CanDisable()
        {
            var result = !_dependents.Any(x => x.IsEnabled);
            VelbeliaLog.Instance.Write(LogCategory.Debug, "WindowsFeaturePrerequsite: {0} CanDisable? {1}", Id, result);
            return result;
        }

        /// <summary>
        /// If no dependent is enabled, IsEnabled becomes false and true is returned. If one is
        /// enabled, !result is true, so IsEnabled keeps its current value and false is returned.
        /// </summary>
        public bool Disable()
        {
            var result = CanDisable();
            IsEnabled = !result && IsEnabled;
            return result;
        }

        /// <summary>
        /// The Contains check ignores duplicates, so a package is kept once no matter how often it
        /// is added.
        /// </summary>
        public void AddDependent(IPackage p)
        {
            if (!_dependents.Contains(p))
            {
                _dependents.Add(p);
            }
        }

        /// <summary>
        /// Duplicates are ignored in the same way as for dependents.
        /// </summary>
        public void AddExclusion(IPackage p)
        {
            if (!_excluders.Contains(p))
            {
                _excluders.Add(p);
            }
        }

        #endregion

        #region IPrerequisite other members

        /// <summary>
        /// The detector is set only by FromValues and FromXml, so this needs an instance built by
        /// one of them.
        /// </summary>
        public void RefreshState()
        {
            Detector.Refresh(new[] { this, });
        }



        public PackageState InstallState
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("InstallState");
                }
            }
        }

        #endregion

        /// <summary>
        /// Always returns a new, empty dictionary.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>();
        }

        #region Additional members
        public bool MustInformUser
        {
            // All Windows Feature prerequisites should be shown in non-silent installs.
            get { return true; }
        }

        public PrerequisiteType RequiredAction
        {
            get { return PrerequisiteType.Install; }
        }
        #endregion

        #region Factory methods
        /// <summary>
        /// The features are copied into a new list by ToList, so later changes to the source do not
        /// affect this prerequisite. A null sequence throws ArgumentNullException. Condition,
        /// HelpText and Notes stay null.
        /// </summary>
        public static WindowsFeaturePrerequisite FromValues(string identifier, string name, IEnumerable<string> features)
        {
            var result = new WindowsFeaturePrerequisite
            {
                Id = identifier,
                DisplayName = name,
                Features = features.ToList()
            };

            SetDependencies(result);
            return result;
        }

        public static WindowsFeaturePrerequisite FromXml(XPathNavigator node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The element name is compared case-insensitively against
            // "WindowsFeaturePrerequisite".
            if (!string.Equals(XmlName, node.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("WindowsFeaturePrerequisite does not support XML elements of type " + node.Name);
            }

            // Features must be parsed after the common values because ParseFeatures moves the
            // navigator into a child and back.
            var result = new WindowsFeaturePrerequisite();
            ParseCommonValues(node, result);
            ParseFeatures(node, result);
            SetDependencies(result);

            return result;
        }

        /// <summary>
        /// PackageInfo reads the shared package attributes from the same node. IsExcluded is always
        /// reset to false. Constraints are appended to the collection made in the constructor.
        /// </summary>
        private static void ParseCommonValues(XPathNavigator node, WindowsFeaturePrerequisite prerequisite)
        {
            var commonAttribs = new PackageInfo(node);
            prerequisite.Id = commonAttribs.Id;
            prerequisite.Condition = commonAttribs.Condition;
            prerequisite.DisplayName = commonAttribs.DisplayName;
            prerequisite.IsExcluded = false;
            prerequisite.HelpText = commonAttribs.HelpText;
            prerequisite.Notes = commonAttribs.Notes;

            foreach (var p in commonAttribs.Constraints)
            {
                prerequisite.Constraints.Add(p);
            }
        }

        /// <summary>
        /// Each WindowsFeature child under Features adds its Id attribute in document order. An
        /// empty Features element gives an empty list without an error.
        /// </summary>
        private static void ParseFeatures(XPathNavigator node, WindowsFeaturePrerequisite prerequisite)
        {
            // A false result leaves the navigator where it was, so the exception is thrown with
            // the caller's position intact.
            if (!node.MoveToChild("Features", ManifestNamespace))
            {
                throw new VelbeliaException("Required child element 'Features' is missing");
            }

            foreach (XPathNavigator n in node.SelectChildren("WindowsFeature", ManifestNamespace))
            {
                prerequisite.Features.Add(GetRequiredAttribute(n, "Id"));
            }

            // Returns the navigator to the prerequisite element after a successful parse.
            node.MoveToParent();
        }

        /// <summary>
        /// The attribute is read with no namespace. A missing attribute comes back as an empty
        /// string, so missing and empty both throw with the attribute name in the message.
        /// </summary>
        private static string GetRequiredAttribute(XPathNavigator node, string attributeName)
        {
            var value = node.GetAttribute(attributeName, string.Empty);
            if (string.IsNullOrEmpty(value))
            {
                throw new VelbeliaException(string.Format("Required {0} attribute '{1}' missing.",
                        XmlName, attributeName));
            }
            return value;
        }


        /// <summary>
        /// Resolves the detector from ServiceLocator, so one must be registered before either
        /// factory runs.
        /// </summary>
        private static void SetDependencies(WindowsFeaturePrerequisite prerequisite)
        {
            prerequisite.Detector = ServiceLocator.GetService<IWindowsFeatureDetector>();
        }
        #endregion
    }
}
