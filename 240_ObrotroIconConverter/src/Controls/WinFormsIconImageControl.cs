/*
 * Hosts an icon image in a Windows Forms control: icon bytes, given directly or loaded from an
 * embedded resource chosen by an enum, are rendered to a bitmap sized to the control and stretched
 * over it when painting. Setting IconId loads resource bytes into IconData, and setting IconData
 * or resizing the control rebuilds the cached bitmap through RecreateImage. The screen's colour
 * depth is read once into a static field shared by every instance and reread when display settings
 * change. Display-change notifications reach the control through a weak-reference wrapper, so the
 * static SystemEvents subscription does not keep a discarded control alive.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Obrotro.IconConverter.Controls
{
    public class WinFormsIconImageControl : Control, INotifyPropertyChanged
    {
        private byte[] _iconData;
        private Enum _iconId;
        private Image _image;
        /// <summary>
        /// Screen colour depth shared by all instances and passed to every conversion; written only
        /// by GetDisplayProperties.
        /// </summary>
        private static Int16 _displayBpp;

        private PropertyChangedEventHandler _propertyChanged;
        private readonly WeakWinFormsIconImageControl _weakWinFormsIconImageControl;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized accessors lock on the instance, so concurrent add and remove calls do
            // not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _propertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _propertyChanged -= value; }
        }

        static WinFormsIconImageControl()
        {
            GetDisplayProperties();
        }

        public WinFormsIconImageControl()
        {
            SizeChanged += OnSizeChanged;
            _weakWinFormsIconImageControl = new WeakWinFormsIconImageControl(this);
            SystemEvents.DisplaySettingsChanged += _weakWinFormsIconImageControl.OnDisplaySettingsChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the wrapper's handler from the static event so it stops calling into a
                // disposed control.
                SystemEvents.DisplaySettingsChanged -= _weakWinFormsIconImageControl.OnDisplaySettingsChanged;
            }
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "ICO is the best way to represent icon data")]
        public byte[] IconData
        {
            get { return _iconData; }
            set
            {
                // Arrays are compared by reference, so changing bytes inside the same array does
                // not rebuild the image; a new array must be assigned.
                if (_iconData != value)
                {
                    _iconData = value;
                    OnPropertyChanged("IconData");
                }
            }
        }

        public Enum IconId
        {
            get { return _iconId; }
            set
            {
                // Enum values are boxed, so two separately boxed equal values count as different
                // and still reload the resource.
                if (!ReferenceEquals(_iconId, value))
                {
                    _iconId = value;
                    OnPropertyChanged("IconId");
                }
            }
        }

        private void RecreateImage()
        {
            // With no data nothing is built and any earlier bitmap stays in place.
            if (IconData == null)
            {
                return;
            }
            var size = Size;
            // Each side is clamped to 4..256 pixels; for a 300 x 2 control the icon is rendered at
            // 256 x 4 and OnPaint stretches it over the whole control.
            size.Width = Math.Min(size.Width, 256);
            size.Width = Math.Max(size.Width, 4);
            size.Height = Math.Min(size.Height, 256);
            size.Height = Math.Max(size.Height, 4);
            var temp = ConvertIcon.ToImage(IconData, size, _displayBpp, ConversionMode.Resize);
            // A null result keeps the previous bitmap; the old one is disposed only after a
            // replacement exists.
            if (temp != null)
            {
                if (_image != null)
                {
                    _image.Dispose();
                }
                _image = temp;
            }
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Below 4 pixels in either direction nothing is drawn, matching the lower clamp in
            // RecreateImage.
            if (_image != null && Width >= 4 && Height >= 4)
            {
                e.Graphics.DrawImage(_image, 0, 0, Width, Height);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Subscribers are told before the image is rebuilt.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            switch (propertyName)
            {
                // Assigning IconData here re-enters this method for IconData, which rebuilds the
                // image, so one IconId change raises two notifications.
                case "IconId":
                    IconData = EmbeddedResources.GetEmbeddedResource(IconId).GetResourceData();
                    break;
                case "IconData":
                    RecreateImage();
                    break;
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            RecreateImage();
        }

        private void DisplayPropertiesChanged()
        {
            GetDisplayProperties();
            RecreateImage();
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Obrotro.IconConverter.Controls.WinFormsIconImageControl+NativeMethods.ReleaseDC(System.IntPtr,System.IntPtr)", Justification = "MSDN does not have guidance in this area, and there's nothing to do if it fails anyway")]
        private static void GetDisplayProperties()
        {
            // A zero window handle asks for the screen's device context; a zero result means the
            // call failed.
            var pDC = NativeMethods.GetDC(IntPtr.Zero);
            if (pDC == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            try
            {
                var planes = NativeMethods.GetDeviceCaps(pDC, NativeMethods.DeviceCap.PLANES);
                // With more than one colour plane the depth is 1 shifted left by the plane count
                // (4 planes give 16); otherwise the BITSPIXEL value is used directly.
                _displayBpp = (Int16) (planes > 1 ? 1 << planes : NativeMethods.GetDeviceCaps(pDC, NativeMethods.DeviceCap.BITSPIXEL));
            }
            finally
            {
                // Released in finally so the screen DC is returned even if a query throws.
                NativeMethods.ReleaseDC(IntPtr.Zero, pDC);
            }
        }

        private class WeakWinFormsIconImageControl : WeakReference
        {
            public WeakWinFormsIconImageControl(WinFormsIconImageControl control)
                : base(control)
            {
                SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            }

            public void OnDisplaySettingsChanged(object sender, EventArgs e)
            {
                // Target becomes null once the control has been collected; the handler then
                // removes itself from the static event.
                var target = (WinFormsIconImageControl) Target;
                if (target != null)
                {
                    target.DisplayPropertiesChanged();
                }
                else
                {
                    SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
                }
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
