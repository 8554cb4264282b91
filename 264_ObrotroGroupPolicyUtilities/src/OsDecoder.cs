using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Represents a product as part of the version token catalog.
    /// </summary>
    public sealed class VersionTokenProduct : INotifyPropertyChanged
    {
        #region Fields and Constructors
        /// <summary>
        /// Shared with every version this product creates, because their selection and visibility
        /// bits are stored in this decoder.
        /// </summary>
        readonly VersionTokenDecoder _decoder;

        internal VersionTokenProduct(VersionTokenDecoder decoder, string shortName, IEnumerable<Version> versions)
        {
            this._decoder = decoder;

            DisplayName = LookupDisplayName(shortName) ?? shortName;
            ShortName = shortName;

            // The versions are created in the order given, and each one takes the next free bit of
            // the decoder's version mask. That order therefore fixes the bit each version uses.
            ProductVersions = new Collection<VersionTokenProductVersion>();
            foreach (var version in versions)
            {
                var versionObj = new VersionTokenProductVersion(this._decoder, this, version);
                ProductVersions.Add(versionObj);
            }
        }
        #endregion

        #region Public members
        /// <summary>
        /// Obtain a name that may be used in a UI display (eg to the administrator).  This is the localized display name
        /// from the resources, or the ShortName when no such resource exists.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Obtain a name that may be used in property values (such as in version number calculation rules, or for test purposes).
        /// </summary>
        /// <remarks>This property is always valid; there is no concept of having its value unknown.</remarks>
        public string ShortName { get; private set; }
        #endregion

        #region Private extension members

        /// <summary>
        /// Obtain the resource string for a given product's short name, looked up as ProductDisplayName_ followed by the short name
        /// in the current resource culture.
        /// </summary>
        /// <returns>Resource string, or null if no such resource is defined.</returns>
        private static string LookupDisplayName(string shortName)
        {
            return Properties.Resources.ResourceManager.GetString("ProductDisplayName_" + shortName, Properties.Resources.Culture);
        }
        #endregion

        #region VersionListDescriptor

        /// <summary>
        /// Obtain or set whether all visible versions of this product are selected.
        /// A null value indicates a mix of selected and unselected versions; setting null is treated as false.
        /// </summary>
        public bool? IsSelected
        {
            get
            {
                // A hidden version counts as selected here, so it never makes the product show as
                // mixed. For example, with one hidden unselected version and two visible selected
                // versions, the result is true. Any hidden version also keeps the result from
                // reaching false.
                return ProductVersions.All(pv => !pv.IsVisible || pv.IsSelected) ? true :
                    (ProductVersions.Any(pv => !pv.IsVisible || pv.IsSelected) ? null : false);
            }

            set
            {
                // A null from a bound tri-state check box falls back to false. That clears every
                // visible version.
                var newValue = (value ?? false);
                var unchanged = IsSelected == value;

                // Each assignment below only raises events when that version's bit actually
                // changes. Versions that already hold the new value stay silent.
                foreach (var productVersion in ProductVersions)
                {
                    // Dont change the property value for non-visible product versions
                    if (productVersion.IsVisible)
                    {
                        productVersion.IsSelected = newValue;
                    }
                }
                
                if (unchanged)
                {
                    OnPropertyChanged("IsSelected");
                    _decoder.OnPropertyChanged("SupportedVersions");
                }
            }
        }

        /// <summary>
        /// Obtain whether any version of this product is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // A product with no versions at all reports false.
                return ProductVersions.Any(pv => pv.IsVisible);
            }
        }

        /// <summary>
        /// Obtain the version-token objects of this product.
        /// </summary>
        public Collection<VersionTokenProductVersion> ProductVersions
        {
            get;
            private set;
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a product version as part of the version token catalog.  Its selection and visibility are held
    /// by the decoder that created it.
    /// </summary>
    /// <threadsafety instance="false" />
    public sealed class VersionTokenProductVersion : INotifyPropertyChanged
    {
        #region Internal constructors
        readonly VersionTokenDecoder _decoder;
        readonly VersionTokenProduct _product;
        readonly int _mask;

        internal VersionTokenProductVersion(VersionTokenDecoder decoder, VersionTokenProduct product, Version version)
        {
            this._decoder = decoder;
            this._product = product;
            this.Version = version;

            // Allocate the next bit of the decoder's version mask for this version.
            _decoder._versionMask = _mask = BitVector32.CreateMask(_decoder._versionMask);
        }
        #endregion

        #region Public members
        /// <summary>
        /// Refer to the VersionTokenProduct for this version instance
        /// </summary>
        public VersionTokenProduct Product
        {
            get { return _product; }
        }

        /// <summary>
        /// Human readable textual representation of product version
        /// </summary>
        public string DisplayVersion
        {
            get
            {
                // The key joins the short name and the version with dots changed to underscores.
                // For a short name X and version 6.1 this gives VersionDisplayName_X6_1. When the
                // resource is missing, the plain version string is shown.
                var ver = Properties.Resources.ResourceManager.GetString("VersionDisplayName_" + Product.ShortName + Version.ToString().Replace('.', '_'), Properties.Resources.Culture);
                return ver ?? Version.ToString();
            }
        }

        /// <summary>
        /// For this version, obtain or set whether it is selected among the decoder's supported versions.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _decoder._supportedVersions._versionStorage[_mask];
            }

            set
            {
                // An unchanged value returns early, so assigning the current value raises no
                // events.
                if (_decoder._supportedVersions._versionStorage[_mask] == value) return;

                _decoder._supportedVersions._versionStorage[_mask] = value;
                // The order of notification is this version, then the product's tri-state, then
                // the decoder's aggregate. By the time the outer listeners are told, the inner
                // values already read the new state.
                OnPropertyChanged("IsSelected");
                _product.OnPropertyChanged("IsSelected");
                _decoder.OnPropertyChanged("SupportedVersions");
            }
        }

        /// <summary>
        /// Obtain whether this version is visible among the decoder's visible versions.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _decoder._visibleVersions._versionStorage[_mask];
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        internal Version Version { get; set; }
    }

    /// <summary>
    /// Represents a version tokens scope definition.
    /// </summary>
    public class VersionTokenScope
    {
        #region Private data
        readonly VersionTokenDecoder _decoder;
        internal readonly int _mask;
        #endregion

        #region Constructors
        internal VersionTokenScope(VersionTokenDecoder decoder, string shortName)
        {
            _decoder = decoder;
            ShortName = shortName;

            // Allocate the next bit of the decoder's scope mask for this scope.
            _decoder._scopeMask = _mask = BitVector32.CreateMask(_decoder._scopeMask);
        }
        #endregion


        #region Public API
        /// <summary>
        /// Obtain or set whether this scope will apply within the current version tokens set.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _decoder._supportedVersions._scopeStorage[_mask];
            }

            set
            {
                // Unlike a version, a scope change raises no property change events.
                if (_decoder._supportedVersions._scopeStorage[_mask] == value) return;

                _decoder._supportedVersions._scopeStorage[_mask] = value;
            }
        }

        /// <summary>
        /// Obtain the display name of this scope; currently the same as its short name.
        /// </summary>
        public string DisplayName 
        {
            get
            {
                return ShortName;
            }
        }

        /// <summary>
        /// Obtain the internal name of this scope.
        /// </summary>
        public string ShortName { get; private set; }
        #endregion
    }
}
