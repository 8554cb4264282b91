/*
 * Tracks whether one package is selected and keeps that choice consistent with the packages it
 * requires, excludes and is depended on by. Enabling is refused if any required package reports it
 * cannot be enabled or any excluded package is enabled. On success it raises Enabled and then
 * enables each required package not already installed successfully. Disabling is refused while any
 * dependent is enabled; on success it raises Disabled and then disables each required package.
 */
using System;
using System.Runtime.CompilerServices;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    public class PackageSelectMgr
    {
         #region ControlVariable
         private EventHandler _enabledHandler;
         private EventHandler _disabledHandler;
        
        private IPackage _internalPackage;
        #endregion
        
        #region Constructor
        /// <summary>
        /// If Enable refuses, IsEnabled keeps its default of false.
        /// </summary>
        public PackageSelectMgr(IPackage pk, bool initEnabled)
        {
            _internalPackage = pk;
            if (initEnabled)
            {
                Enable();
            }
            else
            {
                IsEnabled = false;
            }
        }
        #endregion

        #region Events
         public event EventHandler Enabled
         {
             // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
             // a handler.
             [MethodImpl(MethodImplOptions.Synchronized)]
             add { _enabledHandler += value; }
             [MethodImpl(MethodImplOptions.Synchronized)]
             remove { _enabledHandler -= value; }
         }
         public event EventHandler Disabled
         {
             [MethodImpl(MethodImplOptions.Synchronized)]
             add { _disabledHandler += value; }
             [MethodImpl(MethodImplOptions.Synchronized)]
             remove { _disabledHandler -= value; }
         }
        #endregion
        
        #region Properties
        public bool IsEnabled { get; set; }
        #endregion

        #region Check State
        public bool CanDisable()
        {
            bool disableAllowed = true;
            foreach (IPackage p in _internalPackage.Dependents)
            {
                // A single enabled dependent is enough to block disabling.
                if (p.IsEnabled)
                {
                    disableAllowed = false;
                }
            }
            return disableAllowed;
        }
        public bool CanEnable()
        {
            bool enableAllowed = true;
            //ForEach Package that Required by this one whether available.
            foreach (IPackage p in _internalPackage.Requires)
            {
                // Calls into each required package's own check, so the test runs down through its
                // requirements too.
                if (!p.CanEnable())
                {
                    enableAllowed = false;
                }
            }
            //ForEach Package that Exclude by this one whether not available.
            foreach (IPackage p in _internalPackage.Excludes)
            {
                if (p.IsEnabled)
                {
                    enableAllowed = false;
                    break;
                }
            }
            return enableAllowed;
        }
        #endregion

        #region Enable/Disable Methods

        public bool Disable()
        {
            if (!CanDisable())
            {
                return false;
            }
            IsEnabled = false;
            // Subscribers are notified before the required packages are disabled.
            if (_disabledHandler != null)
            {
                _disabledHandler(this, new EventArgs());
            }
            foreach (IPackage p in _internalPackage.Requires)
            {
                p.Disable();
            }

            return true;
        }

        public bool Enable()
        {
            //ensure required packages can be enabled and no excluded package is enabled
            if (!CanEnable())
            {
                return false;
            }
            //enable current package
            bool enableAllowed = true;
            IsEnabled = true;
            if (_enabledHandler != null)
            {
                _enabledHandler(this, new EventArgs());
            }
            //enable required 
            foreach (IPackage p in _internalPackage.Requires)
            {
                // Packages already installed successfully are left as they are.
                if (p.InstallState != PackageState.Successful)
                {
                    p.Enable();
                }
            }
           
            // Always true here, because refusal returns early above.
            return enableAllowed;
        }
        #endregion
         
         

    }
}
