/*
 * Shows a WinForms message box described by Galretia-typed settings and reports whether it was
 * accepted. Callers set Text, Caption, Buttons, Icon, DefaultButton and Options, then call Show
 * with a window handle. Show turns the chosen default result into a button position, translates
 * the options flag by flag, looks up the WinForms button and icon values in static two-way maps,
 * and shows the box owned by that handle unless a service or desktop-only option is set. The
 * WinForms result is mapped back into Result, which IsAccept reads, so both only mean something
 * after Show has returned.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Obrotro.Collections;
using Obrotro.Console.Common;

namespace Obrotro.Windows
{
    /// <summary>
    /// This class exposes a MessageBox to UX windows like the Launcher that
    /// prevents Windows from inadvertently losing the modal stack.
    /// </summary>
    public class CtxMessageBox : IDialogHostComponent
    {
        /// <summary>
        /// Minimal IWin32Window wrapper so that a raw native handle can be passed as the owner
        /// argument of the WinForms MessageBox.Show overload.
        /// </summary>
        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }
            /// <summary>
            /// Set once in the constructor and never changed; whatever handle Show received,
            /// including IntPtr.Zero, is handed to WinForms as is.
            /// </summary>
            public IntPtr Handle { get; private set; }
        }

        // Maps WinForms values to CtxMessageBox values
        private static readonly TwoWayDictionary<System.Windows.Forms.DialogResult, GalretiaMessageBoxResult> WinFormsResultMap = new TwoWayDictionary<System.Windows.Forms.DialogResult, GalretiaMessageBoxResult>
                                                                                                                                 {
                                                                                                                                     {System.Windows.Forms.DialogResult.Cancel, GalretiaMessageBoxResult.Cancel},
                                                                                                                                     {System.Windows.Forms.DialogResult.No, GalretiaMessageBoxResult.No},
                                                                                                                                     {System.Windows.Forms.DialogResult.None, GalretiaMessageBoxResult.None},
                                                                                                                                     {System.Windows.Forms.DialogResult.OK, GalretiaMessageBoxResult.OK},
                                                                                                                                     {System.Windows.Forms.DialogResult.Yes, GalretiaMessageBoxResult.Yes}
                                                                                                                                 };

        /// <summary>
        /// Only four button layouts are listed, and Show indexes this map directly with Buttons, so
        /// Show can only use the layouts listed here.
        /// </summary>
        private static readonly TwoWayDictionary<System.Windows.Forms.MessageBoxButtons, GalretiaMessageBoxButton> WinFormsButtonsMap = new TwoWayDictionary<System.Windows.Forms.MessageBoxButtons, GalretiaMessageBoxButton>
                                                                                                                                      {
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.OK,
                                                                                                                                              GalretiaMessageBoxButton.OK
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                                                                                              GalretiaMessageBoxButton.OKCancel
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.YesNo,
                                                                                                                                              GalretiaMessageBoxButton.YesNo
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                                                                                                              GalretiaMessageBoxButton.YesNoCancel
                                                                                                                                          }
                                                                                                                                      };

        /// <summary>
        /// Icon names differ between the two enums: WinForms Hand, Exclamation and Asterisk pair
        /// with Error, Warning and Information, and Question with Question; the constructor's
        /// default Error therefore shows as Hand.
        /// </summary>
        private static readonly TwoWayDictionary<System.Windows.Forms.MessageBoxIcon, GalretiaMessageBoxIcon> WinFormsIconMap = new TwoWayDictionary<System.Windows.Forms.MessageBoxIcon, GalretiaMessageBoxIcon>
                                                                                                                               {
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Hand,
                                                                                                                                       GalretiaMessageBoxIcon.Error
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Exclamation,
                                                                                                                                       GalretiaMessageBoxIcon.Warning
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                                                                                                       GalretiaMessageBoxIcon.Information
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Question,
                                                                                                                                       GalretiaMessageBoxIcon.Question
                                                                                                                                   }
                                                                                                                               };

        /// <summary>
        /// Default-initializes an instance of the CtxMessageBox class.
        /// </summary>
        public CtxMessageBox()
        {
            // Defaults describe an empty, untitled box with a single OK button, the error icon and
            // OK as the default result.
            Text = string.Empty;
            Caption = string.Empty;
            Buttons = GalretiaMessageBoxButton.OK;
            Icon = GalretiaMessageBoxIcon.Error;
            DefaultButton = GalretiaMessageBoxResult.OK;
            Options = GalretiaMessageBoxOptions.None;
            // Result starts as None, so IsAccept reads false until Show has run.
            Result = GalretiaMessageBoxResult.None;
        }

        /// <summary>
        /// The message of the message box.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The title of the message box.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// The buttons the message box should show.
        /// </summary>
        public GalretiaMessageBoxButton Buttons { get; set; }

        /// <summary>
        /// The icon to show on the message box.
        /// </summary>
        public GalretiaMessageBoxIcon Icon { get; set; }

        /// <summary>
        /// The default/accept button of the message box.
        /// </summary>
        public GalretiaMessageBoxResult DefaultButton { get; set; }

        /// <summary>
        /// Misc. options that the Message Box allows.
        /// </summary>
        public GalretiaMessageBoxOptions Options { get; set; }

        /// <summary>
        /// The result of the message box dialog after Show has been called.
        /// </summary>
        public GalretiaMessageBoxResult Result { get; private set; }

        /// <summary>
        /// Checks whether the CtxMessageBox was dismissed by pressing an "accept" button
        /// such as OK or Yes.
        /// </summary>
        public bool IsAccept
        {
            // Only OK and Yes count as acceptance; Cancel, No and None, including the None left
            // before Show, give false.
            get { return Result == GalretiaMessageBoxResult.OK || Result == GalretiaMessageBoxResult.Yes; }
        }

        /// <summary>
        /// Shows a MessageBox window with the properties that have been set. The MessageBox will be
        /// parented to the supplied window handle.
        /// </summary>
        /// <param name="parentHandle">A handle to the UX window that should be the parent of the MessageBox.</param>
        /// <returns>True if the CtxMessageBox was dismissed by pressing an "accept" button, such as OK or Yes.</returns>
        public bool Show(IntPtr parentHandle)
        {
            // WinForms picks the default button by position rather than by result, so the first
            // button is assumed and moved only where DefaultButton names a later button of the
            // current layout.
            var default_button = System.Windows.Forms.MessageBoxDefaultButton.Button1;
            // An OK-only layout matches no case and keeps Button1 whatever DefaultButton holds.
            switch (Buttons)
            {
                case GalretiaMessageBoxButton.OKCancel:
                    // OK sits first and Cancel second, so only Cancel moves the default to
                    // Button2.
                    if (DefaultButton == GalretiaMessageBoxResult.Cancel)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    break;

                case GalretiaMessageBoxButton.YesNo:
                    // Yes sits first and No second, so only No moves the default to Button2.
                    if (DefaultButton == GalretiaMessageBoxResult.No)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    break;

                case GalretiaMessageBoxButton.YesNoCancel:
                    // Order is Yes, No, Cancel: No gives Button2, Yes keeps Button1, and every
                    // other value gives Button3; for example YesNoCancel with DefaultButton Cancel
                    // ends at Button3.
                    if (DefaultButton == GalretiaMessageBoxResult.No)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    else if (DefaultButton != GalretiaMessageBoxResult.Yes)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button3;
                    break;
            }

            // Options are translated bit by bit, so the GalretiaMessageBoxOptions values need not match
            // the WinForms numbers. Bits without a case here are dropped.
            System.Windows.Forms.MessageBoxOptions options = 0;
            if (IsOptionSet(Options, GalretiaMessageBoxOptions.DefaultDesktopOnly))
                options |= System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly;

            if (IsOptionSet(Options, GalretiaMessageBoxOptions.RightAlign))
                options |= System.Windows.Forms.MessageBoxOptions.RightAlign;

            if (IsOptionSet(Options, GalretiaMessageBoxOptions.RtlReading))
                options |= System.Windows.Forms.MessageBoxOptions.RtlReading;

            // ServiceNotification and DefaultDesktopOnly also decide below whether any owner
            // window is passed at all.
            if (IsOptionSet(Options, GalretiaMessageBoxOptions.ServiceNotification))
                options |= System.Windows.Forms.MessageBoxOptions.ServiceNotification;

            // Passing the handle as owner parents the box to that window instead of to whichever
            // window is active. WinForms allows no owner with the service or desktop-only options.
            var result = System.Windows.Forms.MessageBox.Show(
                (options & (System.Windows.Forms.MessageBoxOptions.ServiceNotification | System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly)) != 0
                    ? null
                    : new Win32Window(parentHandle),
                Text,
                Caption,
                WinFormsButtonsMap[Buttons],
                WinFormsIconMap[Icon],
                default_button,
                options);

            // The mapped layouts produce OK, Cancel, Yes or No, all of which have entries in
            // WinFormsResultMap, so the click is stored as its Galretia counterpart for IsAccept
            // and later readers of Result.
            Result = WinFormsResultMap[result];

            // Returns the same value as IsAccept, so an OK or Yes click yields true and every
            // other result false.
            return IsAccept;
        }

        /// <summary>
        /// A flag counts as set only when every one of its bits is present in value, so a multi-bit
        /// flag needs all its bits, and a flag of zero would always test as set.
        /// </summary>
        private static bool IsOptionSet(GalretiaMessageBoxOptions value, GalretiaMessageBoxOptions flag)
        {
            return ((value & flag) == flag);
        }
    }
}
