/*
 * Shows an icon in a WPF Image by converting icon bytes into a frozen BitmapSource sized to the
 * element in device pixels. Icon bytes come from the IconData dependency property or, when IconId
 * is set, from an embedded resource loaded into IconData. A change to IconData always rebuilds
 * Source, while a layout size change rebuilds it only when the pixel size differs from the last
 * render. Screen colour depth and DPI are static, read once by the static constructor and reread
 * whenever display settings change, for use by later rebuilds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Image = System.Windows.Controls.Image;
using Size = System.Drawing.Size;

namespace Obrotro.IconConverter.Controls
{
    public class WpfIconImageControl : Image
    {
        public static readonly DependencyProperty IconDataProperty =
            DependencyProperty.Register("IconData", typeof (IEnumerable<byte>), typeof (WpfIconImageControl));

        public static readonly DependencyProperty IconIdProperty =
            DependencyProperty.Register("IconId", typeof (Enum), typeof (WpfIconImageControl));

        private static Int16 _displayBpp;
        private static Single _dpiX;
        private static Single _dpiY;

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "I'm not aware of any way to do the event subscription inline")]
        static WpfIconImageControl()
        {
            GetDisplayProperties();
            // The lambda only refreshes the static values; existing images pick them up on their
            // next rebuild.
            SystemEvents.DisplaySettingsChanged += (s, e) => GetDisplayProperties();
        }

        /// <summary>
        /// Starts at 0 x 0, which never equals a clamped size of at least 4 x 4, so the first size
        /// change always renders.
        /// </summary>
        private Size _lastRenderedSize = Size.Empty;

        public WpfIconImageControl()
        {
            SizeChanged += OnSizeChanged;
        }

        public IEnumerable<byte> IconData
        {
            get { return (IEnumerable<byte>) GetValue(IconDataProperty); }
            set { SetValue(IconDataProperty, value); }
        }

        public Enum IconId
        {
            get { return (Enum) GetValue(IconIdProperty); }
            set { SetValue(IconIdProperty, value); }
        }

        private byte[] IconDataArray
        {
            get
            {
                var iconData = IconData;
                if (iconData == null)
                {
                    return null;
                }
                // Byte arrays are used as they are; other sequences are copied into a new array.
                return (iconData as byte[]) ?? iconData.ToArray();
            }
        }

        private Size WinFormsSize
        {
            get
            {
                // Before layout ActualWidth is 0, so the declared Width is used instead.
                var single = ActualWidth == 0 ? Width : ActualWidth;
                // Converts WPF units of 1/96 inch to device pixels, then clamps to 4..256; 48
                // units at 144 DPI give 72 pixels.
                var width = (int) (single*_dpiX/96);
                width = Math.Min(width, 256);
                width = Math.Max(width, 4);
                single = ActualHeight == 0 ? Height : ActualHeight;
                var height = (int) (single*_dpiY/96);
                height = Math.Min(height, 256);
                height = Math.Max(height, 4);
                return new Size(width, height);
            }
        }

        private void RecreateImage(Boolean force)
        {
            var requestedSize = WinFormsSize;
            // Size changes that map to the same pixel size skip the conversion.
            if (!force && (requestedSize == _lastRenderedSize))
            {
                return;
            }
            _lastRenderedSize = requestedSize;
            var iconData = IconDataArray;
            // Null data clears Source rather than keeping the old image.
            Source = iconData == null
                ? null
                : ConvertIcon.ToBitmapSource(iconData, WinFormsSize, _displayBpp, ConversionMode.Resize);
            // Freezing makes the bitmap immutable, so WPF can skip change tracking and use it from
            // other threads.
            if (Source != null && Source.CanFreeze)
            {
                Source.Freeze();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ReferenceEquals(e.Property, IconDataProperty))
            {
                // Forced, because new data must be rendered even when the size is unchanged.
                RecreateImage(true);
            }
            else if (ReferenceEquals(e.Property, IconIdProperty))
            {
                var value = IconId;
                // Setting IconData raises this override again for IconDataProperty, which rebuilds
                // the image.
                IconData = value == null ? null : EmbeddedResources.GetEmbeddedResource(IconId).GetResourceData();
            }
            base.OnPropertyChanged(e);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecreateImage(false);
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Obrotro.IconConverter.Controls.WpfIconImageControl+NativeMethods.ReleaseDC(System.IntPtr,System.IntPtr)", Justification = "MSDN does not have guidance in this area, and there's nothing to do if it fails anyway")]
        private static void GetDisplayProperties()
        {
            var pDC = NativeMethods.GetDC(IntPtr.Zero);
            if (pDC == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            try
            {
                var planes = NativeMethods.GetDeviceCaps(pDC, NativeMethods.DeviceCap.PLANES);
                // More than one colour plane gives 1 shifted left by the plane count; otherwise
                // the BITSPIXEL value is used.
                _displayBpp =
                    (Int16) (planes > 1 ? 1 << planes : NativeMethods.GetDeviceCaps(pDC, NativeMethods.DeviceCap.BITSPIXEL));
                // DPI is read from the same screen DC that gives the colour depth, before it is
                // released.
                using (Graphics graphics = Graphics.FromHdc(pDC))
                {
                    _dpiX = graphics.DpiX;
                    _dpiY = graphics.DpiY;
                }
            }
            finally
            {
                NativeMethods.ReleaseDC(IntPtr.Zero, pDC);
            }
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
            public static extern IntPtr GetDC(IntPtr hWnd);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
            public static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
            public static extern Int32 GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);

            public enum DeviceCap
            {
                BITSPIXEL = 12,
                PLANES = 14
            }
        }
    }
}
