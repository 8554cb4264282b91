/*
 * Wraps the wizard in a Windows Forms form, while the wizard itself runs in a separate WPF window.
 * The constructor places a WizardDialogControl in that window, gives the control references to
 * both, and routes the window's Closing event to the view model. On load, the window is owned by
 * the form's owner and shown modally. Once it closes, the form closes too.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.TestAttributes;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Use this host for a single wizard dialog
    /// </summary>
    [UITestsIgnoreClass(IgnoreCategory.AcceptButton)]
    [UITestsIgnoreClass(IgnoreCategory.CloseButton)]
    public class WizardDialogHost : Form
    {
        /// <summary>
        /// Index passed to GetWindowLong to read the form's owner window handle.
        /// </summary>
        private const int GWL_HWNDPARENT = -8;

        private readonly System.Windows.Window wpfWindow;
        private IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private WizardDialogControl wizardControl;

        public WizardDialogHost()
        {
            InitializeComponent();
            
            wizardControl = new WizardDialogControl();
            
            wpfWindow = new Window
            {
                Content = wizardControl,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            Load += OnLoad;

            //Let the wizard dialog know about the wpf Window as well as this Form object
            WizardDialog.Host = this;
            WizardDialog.Window = wpfWindow;
            // OnWizardClosing cancels closing while the current page allows neither cancel nor
            // finish.
            wpfWindow.Closing += WizardDialog.ViewModel.OnWizardClosing;
        }

        private void OnLoad(object sender, EventArgs eventArgs)
        {
            IntPtr ownerHwnd = DialogHelper.GetWindowLong(new HandleRef(this, Handle), GWL_HWNDPARENT);
            var windowInterop = new WindowInteropHelper(wpfWindow);
            // Owning the WPF window by the form's owner lets CenterOwner place it over that
            // window.
            windowInterop.Owner = ownerHwnd;

            // Blocks until the wizard window closes, after Finish or Cancel has set this form's
            // DialogResult.
            wpfWindow.ShowDialog();

            Close();
        }

        public void SetStartPositionRelativeTo(WizardDialogHost parent)
        {
            // Switches to manual placement 30 units right of and below the parent wizard's window.
            // For example, a parent at Left 100, Top 50 places this one at 130, 80.
            wpfWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            wpfWindow.Left = parent.wpfWindow.Left + 30;
            wpfWindow.Top = parent.wpfWindow.Top + 30;
        }

        public WizardDialogControl WizardDialog { get { return wizardControl; } }

        public string FormCaption
        {
            get { return wpfWindow.Title; }
            set { wpfWindow.Title = value; }
        }

        #region Disposal

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here, before the base form's own disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(615, 485);
            this.elementHost.TabIndex = 0;
            this.elementHost.Text = "elementHost1";
            // 
            // WizardDialogHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 520);
            this.Controls.Add(this.elementHost);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardDialogHost";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create ....";            
            this.ResumeLayout(false);
        }

        #endregion
    }
}
