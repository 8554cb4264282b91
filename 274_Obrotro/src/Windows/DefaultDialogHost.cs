/*
 * Shows WPF windows, Windows Forms forms, common dialogs and custom dialog components modally,
 * giving each an owner taken from either a Windows Forms parent or a WPF visual supplied at
 * construction. Each constructor sets only one of the two fields, and wherever both are checked
 * the Windows Forms parent takes precedence. GetParentHandle resolves the owner handle and
 * GetParentWindow wraps it for Windows Forms APIs. Every ShowDialog overload reduces the dialog's
 * result to a single success flag.
 */
namespace Obrotro.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using System.Windows.Media;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// The default dialog host.
    /// </summary>
    public class DefaultDialogHost : IDialogHost
    {
        private readonly Visual _visual;
        private readonly global::System.Windows.Forms.IWin32Window _winFormsParent;

        public DefaultDialogHost(Visual visual)
        {
            _visual = visual;
        }

        public DefaultDialogHost(global::System.Windows.Forms.IWin32Window parent)
        {
            _winFormsParent = parent;
        }

        /// <summary>
        /// Shows the dialog owned by the Windows Forms parent if there is one,
        /// otherwise by the window hosting the visual or, failing that, by the
        /// visual's presentation source.
        /// </summary>
        /// <param name="dialog"></param>
        public bool ShowDialog(Window dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            if (_winFormsParent != null)
            {
                // The WPF Owner property accepts only a Window, so a Win32 parent is attached
                // through the interop helper's native Owner handle instead.
                new WindowInteropHelper(dialog).Owner = _winFormsParent.Handle;
            }
            else if (_visual != null)
            {
                var window = Window.GetWindow(_visual);

                if (window != null)
                {
                    dialog.Owner = window;
                }
                else 
                {
                    // Reached when the visual is not inside a WPF Window, such as content hosted
                    // in a native window; the hosting HWND then serves as the owner.
                    var source = (HwndSource)PresentationSource.FromVisual(_visual);
                    if (source != null)
                    {
                        new WindowInteropHelper(dialog).Owner = source.Handle;  
                    }    
                }    
            }    
            
            // A null result and a false result both count as cancelled.
            var result = dialog.ShowDialog();
            return result.HasValue && result.Value;
        }

        public bool ShowDialog(global::System.Windows.Forms.Form dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            var result = dialog.ShowDialog(this.GetParentWindow());
            // Only OK and Yes count as success; Cancel, No and every other result return false.
            return result == WinForms.DialogResult.OK || result == WinForms.DialogResult.Yes;
        }

        public bool ShowDialog(CommonDialog dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            var result = dialog.ShowDialog(this.GetParentWindow());
            return result == WinForms.DialogResult.OK || result == WinForms.DialogResult.Yes;
        }

        public bool ShowDialog(IDialogHostComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // The component receives a raw handle, which is IntPtr.Zero when no owner can be
            // found.
            return component.Show(this.GetParentHandle());
        }

        private WinForms.IWin32Window GetParentWindow()
        {
            // Wraps the resolved handle so Windows Forms ShowDialog overloads can take it; a zero
            // handle is still wrapped rather than passed as null.
            return _winFormsParent ?? new Win32Window(GetParentHandle());
        }

        /// <summary>
        /// Resolves in the same order as the WPF overload: the Windows Forms parent, then the
        /// visual's Window, then its presentation source, and otherwise IntPtr.Zero.
        /// </summary>
        private IntPtr GetParentHandle()
        {
            if (_winFormsParent != null)
            {
                return _winFormsParent.Handle;
            }

            if (_visual == null)
            {
                return IntPtr.Zero;
            }

            var window = Window.GetWindow(_visual);

            if (window != null)
            {
                return new WindowInteropHelper(window).Handle;
            }

            var source = (HwndSource)PresentationSource.FromVisual(_visual);

            if (source != null)
            {
                return source.Handle;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Minimal adapter that exposes a raw handle through the Windows Forms IWin32Window
        /// interface.
        /// </summary>
        private class Win32Window : WinForms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
