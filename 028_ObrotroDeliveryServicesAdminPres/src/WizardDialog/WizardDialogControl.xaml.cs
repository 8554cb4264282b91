/*
 * Hosts the wizard's pages in WPF and switches pages on behalf of the view model it resolves. That
 * view model raises three events. Navigate shows the page at WizardStep and hands that page's view
 * model back as the current one. Finish and Cancel set the hosting form's dialog result and close
 * the WPF window, so Host and Window must be assigned first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

using Control = System.Windows.Controls.Control;
using NativeWindow = Obrotro.Console.CommonControls.NativeWindow;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Interaction logic for WizardDialog.xaml
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Access, ImplicitUseTargetFlags.WithMembers)]
    public partial class WizardDialogControl : System.Windows.Controls.UserControl
    {
        public WizardDialogControl()
        {
            InitializeComponent();

            // The resolved view model becomes the DataContext, which the ViewModel getter reads
            // back. Handlers are attached only when one was resolved.
            ViewModel = IoC.Resolve<WizardDialogViewModel>();
            if (ViewModel != null)
            {
                ViewModel.Navigate += ViewModel_Navigate;
                ViewModel.Finish += ViewModel_Finish;
                ViewModel.Cancel += ViewModel_Cancel;
            }

            // System-menu hiding waits for Loaded, by which time the hosting code has assigned
            // Window.
            Loaded += OnWizardDialogControlLoaded;
        }

        /// <summary>
        /// The wizard dialogs view model.
        /// </summary>
        public WizardDialogViewModel ViewModel
        {
            // Casts DataContext, so it yields null while none is set and throws if another type
            // was assigned.
            get { return (WizardDialogViewModel) DataContext; } set { DataContext = value; }
        }

        /// <summary>
        /// The form that is hosting the user control.
        /// </summary>
        public Form Host { get; set; }

        /// <summary>
        /// The wpf window that is hosting the user control.
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Starts the wizard dialog;
        /// </summary>
        public void Start()
        {
            ViewModel.WizardStep = 0;
            Navigate();
        }

        public void AddPage(WizardPageBase wizardPage)
        {
            wizardPage.WizardWindow = this;
            
            ViewModel.AddPage(wizardPage);
        }

        private void Navigate()
        {
            panelContent.Children.Clear();

            // WizardStep must index an existing entry of WizardPageList, and dummy pages never
            // enter that list.
            WizardPageBase wizardPage = ViewModel.WizardPageList[ViewModel.WizardStep];
            panelContent.Children.Add(wizardPage);
            // Layout runs before the focus search, so the new page's elements are in place when
            // they are walked.
            panelContent.UpdateLayout();

            // The view-model setter moves subscriptions, completed flags and step visibility to
            // this page and calls its OnShow. A page whose DataContext is not an IWizardViewModel
            // yields null.
            ViewModel.CurrentWizardPageViewModel = wizardPage.DataContext as IWizardViewModel;

            UIElement firstFocusableElementOnPage = GetFirstFocusableControlOnWizardPage();
            if (firstFocusableElementOnPage != null)
            {
                Keyboard.Focus(firstFocusableElementOnPage);
            }
        }


        #region Events Handlers

        private void ViewModel_Navigate(object sender, EventArgs e)
        {
            // Invoke runs Navigate on this control's dispatcher thread and blocks the raising
            // thread until it returns.
            Dispatcher.Invoke(new Action(Navigate));
        }



        private UIElement GetFirstFocusableControlOnWizardPage()
        {
            if (panelContent == null || 
                panelContent.Children == null || 
                panelContent.Children.Count < 1)
            {
                return null;
            }


            return VisualTreeUtils.FindFirstFocusableElement(panelContent.Children[0]);
        }

        private void ViewModel_Finish(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Wizard finish");

            // The result is set before closing, because closing raises the window's Closing event,
            // which the view model may cancel.
            Host.DialogResult = DialogResult.OK;
            Window.Dispatcher.Invoke(() => Window.Close());
        }

        private void ViewModel_Cancel(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Wizard cancel");

            Host.DialogResult = DialogResult.Cancel;
            Window.Dispatcher.Invoke(() => Window.Close());
        }

        private void OnWizardDialogControlLoaded(object sender, RoutedEventArgs e)
        {
            if (Window == null)
            {
                //We are in the designer
                return;
            }

            HideWindowControlButtons(Window);
        }

        private void HideWindowControlButtons(Window window)
        {
            //Hide minimize, maximize etc
            NativeWindow nativeWindow = NativeWindow.GetWindowFromWpf(window);
            nativeWindow.SysMenu = false;
        }

        #endregion
    }
}
