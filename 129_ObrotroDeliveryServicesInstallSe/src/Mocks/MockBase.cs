/*
 * Implements IPackage as a configurable mock: state lives in plain properties, and each action
 * (enable, disable, can-enable, can-disable, refresh) calls an optional delegate and falls back to
 * a fixed default when that delegate is null. Setting InstallState, IsEnabled or IsExcluded raises
 * PropertyChanged. AddExclusion relies on those notifications to keep two packages mutually
 * exclusive: enabling one marks the other excluded, and disabling it clears the flag only if no
 * other excluding package is still enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.Velbelia.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    public class MockBase : IPackage
    {
        /// <summary>
        /// The defaults describe a package that is not installed and has no links to other
        /// packages; callers overwrite the Id, the names and the collections through the setters.
        /// Condition starts empty rather than null.
        /// </summary>
        public MockBase()
        {
            Id = "mockPackage";
            Condition = "";
            DisplayName = "Mock Package";
            HelpText = "This is a mock, not an actual installable item.";
            InstallState = PackageState.NotInstalled;
            Requires = new Collection<IPackage>();
            Excludes = new Collection<IPackage>();
            Dependents = new Collection<IPackage>();
            Constraints = new Collection<PackageConstraint>();
        }

        /// <summary>
        /// Does nothing if Dependents has been replaced with null; duplicates are not filtered.
        /// </summary>
        public void AddDependent(IPackage p)
        {
            if (Dependents != null)
            {
                Dependents.Add(p);
            }
        }

        public Func<bool> CanDisableFunc { get; set; }
        /// <summary>
        /// With no delegate assigned the answer is true; Disable itself does not consult this.
        /// </summary>
        public bool CanDisable()
        {
            return CanDisableFunc == null || 
                   CanDisableFunc();
        }

        public Func<bool> CanEnableFunc { get; set; }
        public bool CanEnable()
        {
            return CanEnableFunc == null || 
                   CanEnableFunc();
        }

        public string Condition { get; set; }

        public Collection<IPackage> Dependents { get; set; }

        public Func<bool> DisableFunc { get; set; }
        /// <summary>
        /// The delegate reports success, so a true result leaves IsEnabled false and the method
        /// returns true. With no delegate the package is simply disabled. A delegate that also sets
        /// IsEnabled itself causes a second IsEnabled notification here.
        /// </summary>
        public bool Disable()
        {
            if (DisableFunc != null)
            {
                IsEnabled = !DisableFunc();
            }
            else IsEnabled = false;
            return !IsEnabled;
        }

        public string DisplayName { get; set; }


        public Func<bool> EnableFunc { get; set; }
        /// <summary>
        /// With no delegate, enabling always succeeds. The return value mirrors IsEnabled, so a
        /// false result from the delegate leaves the package disabled.
        /// </summary>
        public bool Enable()
        {
            IsEnabled = EnableFunc == null || EnableFunc();
            return IsEnabled;
        }

        public Collection<IPackage> Excludes { get; set; }

        public string HelpText { get; set; }

        public string Id { get; set; }

        private PackageState _installState;
        public PackageState InstallState
        {
            get { return _installState; }
            set
            {
                // Raises PropertyChanged on every set, even when the value has not changed.
                _installState = value;
                OnPropertyChanged("InstallState");
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // This notification drives the handlers that AddExclusion attaches in packages
                // that exclude this one.
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public Action RefreshAction { get; set; }
        public void RefreshState()
        {
            if (RefreshAction != null)
            {
                RefreshAction();
            }
        }

        public Collection<IPackage> Requires { get; set; }

        public Collection<PackageConstraint> Constraints { get; set; }

        private bool _isExcluded;

        /// <summary>
        /// Both dictionary methods return a fresh, empty dictionary on every call.
        /// </summary>
        public Dictionary<string, string> Serialize()
        {
            return new Dictionary<string, string>();
        }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>();
        }

        public string Notes { get; set; }

        #region IPackage Members


        public bool IsExcluded
        {
            get { return _isExcluded; }
            set { _isExcluded = value; 
                  OnPropertyChanged("IsExcluded");}
        }

        public void AddExclusion(IPackage p)
        {
            // The Contains check ends the mutual recursion. p.AddExclusion(this) calls back into
            // this method, finds p already listed and returns, so each side ends up with one entry
            // and one handler.
            if (!Excludes.Contains(p))
            {
                Excludes.Add(p);
                p.PropertyChanged += (sender,args) =>
                                         {
                                             var enabledPackage = (IPackage)sender;

                                             // Other property names are ignored. On disable, the
                                             // flag is recomputed over all of Excludes. Example:
                                             // if A and B both exclude this package and both are
                                             // enabled, disabling A leaves IsExcluded true because
                                             // B is still enabled.
                                             if (args.PropertyName == "IsEnabled")
                                             {
                                                 if (enabledPackage.IsEnabled)
                                                 {
                                                     IsExcluded = true;
                                                 }
                                                 else
                                                 {
                                                     IsExcluded = 
                                                         Excludes.Where(e => e.IsEnabled).Count() > 0;
                                                 }
                                             }
                                         };

                // Registers the reverse link so that the exclusion applies in both directions.
                p.AddExclusion(this);
            }
 
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string p)
        {
            // Copying the delegate to a local avoids a race in which the last subscriber detaches
            // between the null check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(p));
            }
        }
        #endregion
    }
}
