using System;
using System.Windows;
using System.Windows.Interop;
using Obrotro.Collections;

namespace Obrotro.Windows
{
    /// <summary>
    /// This class exposes a MessageBox to UX windows like the Launcher that
    /// prevents Windows from inadvertently losing the modal stack.
    /// </summary>
    public class CtxMessageBox : IDialogHostComponent
    {
        /// <summary>
        /// Wraps a raw window handle as the owner type the WinForms MessageBox accepts.
        /// </summary>
        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }
            public IntPtr Handle { get; private set; }
        }

        // Maps WinForms values to CtxMessageBox values
        private static readonly TwoWayDictionary<System.Windows.Forms.DialogResult, CtxMessageBoxResult> WinFormsResultMap = new TwoWayDictionary<System.Windows.Forms.DialogResult, CtxMessageBoxResult>
                                                                                                                                 {
                                                                                                                                     {System.Windows.Forms.DialogResult.Cancel, CtxMessageBoxResult.Cancel},
                                                                                                                                     {System.Windows.Forms.DialogResult.No, CtxMessageBoxResult.No},
                                                                                                                                     {System.Windows.Forms.DialogResult.None, CtxMessageBoxResult.None},
                                                                                                                                     {System.Windows.Forms.DialogResult.OK, CtxMessageBoxResult.OK},
                                                                                                                                     {System.Windows.Forms.DialogResult.Yes, CtxMessageBoxResult.Yes}
                                                                                                                                 };

        /// <summary>
        /// Show indexes this map with Buttons, so every value assigned to Buttons needs an entry
        /// here.
        /// </summary>
        private static readonly TwoWayDictionary<System.Windows.Forms.MessageBoxButtons, CtxMessageBoxButton> WinFormsButtonsMap = new TwoWayDictionary<System.Windows.Forms.MessageBoxButtons, CtxMessageBoxButton>
                                                                                                                                      {
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.OK,
                                                                                                                                              CtxMessageBoxButton.OK
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                                                                                              CtxMessageBoxButton.OKCancel
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.YesNo,
                                                                                                                                              CtxMessageBoxButton.YesNo
                                                                                                                                          },
                                                                                                                                          {
                                                                                                                                              System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                                                                                                              CtxMessageBoxButton.YesNoCancel
                                                                                                                                          }
                                                                                                                                      };

        /// <summary>
        /// WinForms gives Hand and Error, Exclamation and Warning, and Asterisk and Information the
        /// same underlying values, so only one name of each pair can be a key in this two-way map.
        /// </summary>
        private static readonly TwoWayDictionary<System.Windows.Forms.MessageBoxIcon, CtxMessageBoxIcon> WinFormsIconMap = new TwoWayDictionary<System.Windows.Forms.MessageBoxIcon, CtxMessageBoxIcon>
                                                                                                                               {
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Hand,
                                                                                                                                       CtxMessageBoxIcon.Error
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Exclamation,
                                                                                                                                       CtxMessageBoxIcon.Warning
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                                                                                                       CtxMessageBoxIcon.Information
                                                                                                                                   },
                                                                                                                                   {
                                                                                                                                       System.Windows.Forms.MessageBoxIcon.Question,
                                                                                                                                       CtxMessageBoxIcon.Question
                                                                                                                                   }
                                                                                                                               };

        /// <summary>
        /// Default-initializes an instance of the CtxMessageBox class.
        /// </summary>
        public CtxMessageBox()
        {
            Text = string.Empty;
            Caption = string.Empty;
            Buttons = CtxMessageBoxButton.OK;
            // Default icon is Error, and the default layout is OK only.
            Icon = CtxMessageBoxIcon.Error;
            DefaultButton = CtxMessageBoxResult.OK;
            Options = CtxMessageBoxOptions.None;
            // Result stays None until Show returns, so IsAccept is false before any Show.
            Result = CtxMessageBoxResult.None;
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
        public CtxMessageBoxButton Buttons { get; set; }

        /// <summary>
        /// The icon to show on the message box.
        /// </summary>
        public CtxMessageBoxIcon Icon { get; set; }

        /// <summary>
        /// The default/accept button of the message box.
        /// </summary>
        public CtxMessageBoxResult DefaultButton { get; set; }

        /// <summary>
        /// Misc. options that the Message Box allows.
        /// </summary>
        public CtxMessageBoxOptions Options { get; set; }

        /// <summary>
        /// The result of the message box dialog after Show has been called.
        /// </summary>
        public CtxMessageBoxResult Result { get; private set; }

        /// <summary>
        /// Checks whether the CtxMessageBox was dismissed by pressing an "accept" button
        /// such as OK or Yes.
        /// </summary>
        public bool IsAccept
        {
            // Only OK and Yes count as accept. Cancel, No and None do not.
            get { return Result == CtxMessageBoxResult.OK || Result == CtxMessageBoxResult.Yes; }
        }

        /// <summary>
        /// Shows a MessageBox window with the properties that have been set. The MessageBox will be
        /// parented to the supplied window handle.
        /// </summary>
        /// <param name="parentHandle">A handle to the UX window that should be the parent of the MessageBox.</param>
        /// <returns>True if the CtxMessageBox was dismissed by pressing an "accept" button, such as OK or Yes.</returns>
        public bool Show(IntPtr parentHandle)
        {
            // Button1 is OK or Yes. It also stays the default when DefaultButton names a button
            // the layout lacks, for example No on OKCancel.
            var default_button = System.Windows.Forms.MessageBoxDefaultButton.Button1;
            switch (Buttons)
            {
                case CtxMessageBoxButton.OKCancel:
                    if (DefaultButton == CtxMessageBoxResult.Cancel)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    break;

                // YesNo: No gives Button2; any other DefaultButton leaves Button1 (Yes).
                case CtxMessageBoxButton.YesNo:
                    if (DefaultButton == CtxMessageBoxResult.No)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    break;

                // YesNoCancel: No gives Button2, Yes keeps Button1, and any other value, including
                // OK or None, gives Button3 (Cancel).
                case CtxMessageBoxButton.YesNoCancel:
                    if (DefaultButton == CtxMessageBoxResult.No)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    else if (DefaultButton != CtxMessageBoxResult.Yes)
                        default_button = System.Windows.Forms.MessageBoxDefaultButton.Button3;
                    break;
            }

            // Options are translated bit by bit, so the CtxMessageBoxOptions values need not match
            // the WinForms numbers. Bits without a case here are dropped.
            System.Windows.Forms.MessageBoxOptions options = 0;
            if (IsOptionSet(Options, CtxMessageBoxOptions.DefaultDesktopOnly))
                options |= System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly;

            if (IsOptionSet(Options, CtxMessageBoxOptions.RightAlign))
                options |= System.Windows.Forms.MessageBoxOptions.RightAlign;

            if (IsOptionSet(Options, CtxMessageBoxOptions.RtlReading))
                options |= System.Windows.Forms.MessageBoxOptions.RtlReading;

            if (IsOptionSet(Options, CtxMessageBoxOptions.ServiceNotification))
                options |= System.Windows.Forms.MessageBoxOptions.ServiceNotification;

            // Passing the handle as owner parents the box to that window instead of to whichever
            // window is active.
            var result = System.Windows.Forms.MessageBox.Show(
                new Win32Window(parentHandle),
                Text,
                Caption,
                WinFormsButtonsMap[Buttons],
                WinFormsIconMap[Icon],
                default_button,
                options);

            // With the four mapped layouts, WinForms can only return OK, Cancel, Yes or No, and
            // each has an entry in the result map.
            Result = WinFormsResultMap[result];

            return IsAccept;
        }

        private static bool IsOptionSet(CtxMessageBoxOptions value, CtxMessageBoxOptions flag)
        {
            // Every bit of flag must be present in value, not just one of them.
            return ((value & flag) == flag);
        }
    }
}
