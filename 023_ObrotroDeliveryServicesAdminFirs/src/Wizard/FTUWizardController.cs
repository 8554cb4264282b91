/*
 * Wires up the first-time-use wizard: it builds one FTUWizardViewModel holding a page model, an
 * error model and a creating model, then gives the base class a single content page and those
 * models. GetPluggableContentPages reads the model through FTUViewModel, so it works only after
 * InitializePluggableWizard has assigned ViewModel.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard
{
    public class FTUWizardController : PluggableWizardControllerBase
    {
        /// <summary>
        /// The as cast yields null when ViewModel is unset or of another type.
        /// </summary>
        private FTUWizardViewModel FTUViewModel { get { return ViewModel as FTUWizardViewModel; } }

        protected override void InitializePluggableController()
        { }

        protected override void InitializePluggableWizard()
        {
            var model = new FTUWizardViewModel
            {
                PageViewModel = new FTUWizardPageViewModel(),
                Error = new ErrorViewModel()
            };

            model.Creating = BuildCreatingViewModel(model);
            // HasError turns true on any error the creating model raises; nothing in this class
            // sets it back to false.
            model.Creating.Errored += OnError;

            ViewModel = model;
        }

        public bool HasError { get; set; }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            return new List<WizardPageBase> 
            {
                // First page
                new WizardPage(FTUViewModel.PageViewModel),
            };
        }

        #region Pluggable ViewModel registrations

        protected override CreatingViewModel GetPluggableCreatingViewModel() { return ViewModel.Creating; }

        protected override ErrorViewModel GetErrorViewModel() { return ViewModel.Error; }

        #endregion

        private void OnError(object sender, WizardErrorEventArgs args)
        {
            HasError = true;
        }


        #region Component Construction

        private FTUWizardCreatingViewModel BuildCreatingViewModel(FTUWizardViewModel createViewModel)
        {
            return new FTUWizardCreatingViewModel(createViewModel);
        }

        #endregion
    }
}
