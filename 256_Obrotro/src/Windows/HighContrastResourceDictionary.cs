using System;
using System.Windows;
using Microsoft.Win32;

namespace Obrotro.Windows
{
    /// <summary>
    /// Used for updating resources dynamically when high contrast mode
    /// is set and HighContrastSource is set.
    /// </summary>
    public sealed class HighContrastResourceDictionary : ResourceDictionary
    {
        private readonly bool _isHighContrast;
        private Uri _highContrastSource;

        /// <summary>
        /// Constructor. Determines whether high contrast mode is active.
        /// </summary>
        public HighContrastResourceDictionary()
        {
            // The mode is sampled once at construction. Switching high contrast on or off later
            // does not change a dictionary that already exists.
            _isHighContrast = IsHighContrast() || IsForceHighContrast();
        }

        /// <summary>
        /// The source for high contrast. The high contrast version is loaded
        /// on top of this one if Windows is running in high contrast mode.
        /// </summary>
        public Uri HighContrastSource
        {
            get
            {
                return _highContrastSource;
            }

            set
            {
                // Assigning the same Uri again is skipped, so the dictionary is not reloaded.
                if (_highContrastSource == value)
                {
                    return;
                }

                _highContrastSource = value;

                InternalInitializeSource();
            }
        }

        private void InternalInitializeSource()
        {
            if (_isHighContrast)
            {
                // Outside high contrast, Source is left untouched and the base resources stay in
                // effect.
                Source = _highContrastSource;
            }
        }

        private static bool IsHighContrast()
        {
            return SystemParameters.HighContrast;
        }

        private static bool IsForceHighContrast()
        {
            // A missing key or value yields the default of 0, which means not forced. The cast
            // throws if the value is stored as a type other than DWORD.
            int? forceHighContrast = (int?)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro", "ForceHighContrast", 0);
            return !(!forceHighContrast.HasValue || forceHighContrast.GetValueOrDefault() == 0);
        }
    }
}
