using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Used to determine whether a screen reader is running.
    /// </summary>
    public static class ScreenReader
    {
        #region Public static properties

        /// <summary>
        /// Null until first read, then caches the system answer; an explicit set overrides it and
        /// the system is never queried again.
        /// </summary>
        private static bool? _screenReader = null;
        /// <summary>
        /// Determines if the screen reader is active. Unless set explicitly, the value reported by the system is used.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                if (!_screenReader.HasValue)
                {
                    bool active = false;
                    // Fills active from the system setting; if the call fails active stays false,
                    // so the cached answer is then "no screen reader".
                    NativeMethods.SystemParametersInfo(NativeMethods.SPI.GetScreenReader, 0, ref active, NativeMethods.SPIF.None);
                    ScreenReader._screenReader = active;
                }

                return _screenReader.Value;
            }
            set
            {
                _screenReader = value;
            }
        }
        #endregion
    }
}
