namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
    using Obrotro.DeliveryServices.Admin.Presentation.Utils;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// All Pluggable Command Wizard Plugins should inherit from this class.
    /// </summary>
    /// <remarks>
    /// NOTE: Although this class inherits the WizardControllerBase the sequence/flow in the base class is more aligned 
    /// with a traditional wizard. 
    /// </remarks>
    public class PluggableWizardControllerBase : WizardControllerBase
    {
        /// <summary>
        /// The wizard extensions.
        /// </summary>
        private readonly List<IPluggableWizardExtension> wizardExtensions = new List<IPluggableWizardExtension>();

        /// <summary>
        /// Initializes the controller by calling the pluggable controller if one exists, check for and 
        /// initializes the command wizard extensions then wizard itself.
        /// </summary>
        protected override void InitializeController()
        {
            // Resolved before the scope-node check, so a missing IPluginDiscovery registration
            // fails here even when the scope node is not pluggable.
            IPluginDiscovery pluginDiscovery = IoC.Resolve<IPluginDiscovery>();

            // Runs before extensions are discovered, so the derived wizard is initialized first
            // and extensions see its state.
            this.InitializePluggableController();

            var scopeNode = this.ScopeNode as IPluggableScopeNode;
            // Extensions are only discovered for pluggable scope nodes; otherwise the list stays
            // empty and every later aggregation step uses only the derived wizard's own pages and
            // view models.
            if (scopeNode != null)
            {
                // Initialize Wizard Extensions
                this.wizardExtensions.AddRange(pluginDiscovery.DiscoverWizardExtensions(scopeNode));

                foreach (IPluggableWizardExtension extension in this.wizardExtensions)
                {
                    // Called in discovery order; a throwing extension stops initialization of
                    // every extension after it.
                    extension.InitializeExtension(scopeNode);
                }
            }
        }

        /// <summary>
        /// Initializes the wizard by calling the pluggable controller if one exists and then calling the wizard extensions.
        /// </summary>
        protected override void InitializeWizard()
        {
            // The derived wizard initializes before the extensions, and each extension then
            // receives the same ViewModel instance.
            this.InitializePluggableWizard();

            foreach (var extension in this.wizardExtensions)
            {
                extension.InitializeWizard(this.ViewModel);
            }
        }

        /// <summary>
        /// Glues together the Content Pages defined in the Pluggable wizard (the extended class) 
        /// and in any extensions.
        /// </summary>
        /// <returns>An ordered list of wizard pages.</returns>
        protected override IList<WizardPageBase> GetContentPages()
        {
            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages");

            var combinedPages = new List<WizardPageBase>();

            // Load up the pages from the command wizard itself.
            IEnumerable<WizardPageBase> pluggableContentPagesEnumerable = this.GetPluggableContentPages();

            // Add the pluggable scope node wizard pages
            if (pluggableContentPagesEnumerable != null)
            {
                // The derived wizard's pages keep their own order and form the base list that
                // extension pages are merged into.
                combinedPages.AddRange(pluggableContentPagesEnumerable);
            }

            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages: Loaded {0} Content Pages.", combinedPages.Count);

            // Load up the pages from the command wizard extensions.
            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages: Loading pages from {0} Extensions...", this.wizardExtensions.Count);

            var wizardExtensionContentPages = new List<WizardPageBase>();

            foreach (IPluggableWizardExtension extension in this.wizardExtensions)
            {
                Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages: Loading Extension Pages from {0}...", extension.ToString());
                pluggableContentPagesEnumerable = extension.GetWizardContentPages();

                // All pluggable extensions need to know where to insert their wizard pages in to the main sequence.
                if (pluggableContentPagesEnumerable != null)
                {
                    // Materialized once so that indexing and the InsertRelativeToId writes apply
                    // to the same page objects that are added below.
                    var pluggableContentPages = pluggableContentPagesEnumerable.ToList();

                    // Starts at 1 because the first page of an extension has no predecessor in
                    // that extension and must supply its own InsertRelativeToId. Each later page
                    // without one is chained to the page before it, so for pages A, B, C only A
                    // needs an anchor, and B follows A, C follows B.
                    for (int i = 1; i < pluggableContentPages.Count; i++)
                    {
                        WizardPageBase page = pluggableContentPages[i];
                        // An explicit InsertRelativeToId is never overwritten, so an extension can
                        // still place any page elsewhere.
                        if (string.IsNullOrEmpty(page.InsertRelativeToId))
                        {
                            page.InsertRelativeToId = pluggableContentPages[i - 1].Id;
                        }
                    }

                    wizardExtensionContentPages.AddRange(pluggableContentPages);
                }
            }

            // Extension pages from all extensions are merged into the base list in a single pass,
            // with InsertRelativeToId deciding where they go.
            List<WizardPageBase> orderedPages = OrderedListHelper.AggregateLists<WizardPageBase>(combinedPages, wizardExtensionContentPages);
            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages: Loaded {0} Content and Extension Pages.", orderedPages.Count);

            return orderedPages;
        }

        /// <summary>
        /// Glues together the Extensions Review Settings Pages and the command wizard defined Review Settings page. 
        /// </summary>
        /// <returns>A review settings page.</returns>
        protected override WizardPageReviewSettings GetReviewPage()
        {
            var viewModel = new AggregatingReviewSettingsViewModel();
            ReviewSettingsViewModelBase pluggableReviewSettingsViewModel = this.GetPluggableReviewSettingsViewModel();

            // The derived wizard's review settings come first, then the extensions' in discovery
            // order.
            if (pluggableReviewSettingsViewModel != null)
            {
                viewModel.AddModel(pluggableReviewSettingsViewModel);
            }

            foreach (IPluggableWizardExtension extension in this.wizardExtensions)
            {
                pluggableReviewSettingsViewModel = extension.GetWizardReviewSettingsViewModel();
                if (pluggableReviewSettingsViewModel != null)
                {
                    viewModel.AddModel(pluggableReviewSettingsViewModel);
                }
            }

            // When neither the derived wizard nor any extension supplies a review model, null is
            // returned and no review page is built.
            if (viewModel.Count > 0)
            {
                return new WizardPageReviewSettings(viewModel);
            }

            return null;
        }

        /// <summary>
        /// Glues together the Extensions Creating Pages and the command wizard defined Creating page. 
        /// </summary>
        /// <returns>A creating page.</returns>
        protected override WizardPageCreating GetCreatingPage()
        {
            var viewModel = new AggregatingCreatingViewModel();
            // Stays empty when the derived wizard has no creating view model, so extension models
            // then get an empty ProgressText.
            string defProgressText = string.Empty;
            CreatingViewModel pluggableCreatingViewModel = this.GetPluggableCreatingViewModel();

            if (pluggableCreatingViewModel != null)
            {
                defProgressText = pluggableCreatingViewModel.ProgressText;
                viewModel.AddModel(pluggableCreatingViewModel);
            }

            foreach (IPluggableWizardExtension extension in this.wizardExtensions)
            {
                pluggableCreatingViewModel = extension.GetWizardCreatingViewModel();
                if (pluggableCreatingViewModel != null)
                {
                    // Each extension's own ProgressText is replaced with the derived wizard's
                    // text, so that one message shows on the combined creating page.
                    pluggableCreatingViewModel.ProgressText = defProgressText;
                    viewModel.AddModel(pluggableCreatingViewModel);
                }
            }

            // Null means no creating page; otherwise the models run one after another in the order
            // they were added here.
            if (viewModel.Count > 0)
            {
                return new WizardPageCreating(viewModel);
            }

            return null;
        }

        /// <summary>
        /// Aggregates the Pluggable and Extension view models together so they are handled as one seamless item 
        /// by the wizard dialog.
        /// </summary>
        /// <returns>The aggregated summary page and view models.</returns>
        protected override WizardPageSummary GetSummaryPage()
        {
            var viewModel = new AggregatingSummaryViewModel();
            SummaryViewModelBase pluggableSummaryViewModel = this.GetPluggableSummaryViewModel();

            if (pluggableSummaryViewModel != null)
            {
                viewModel.AddModel(pluggableSummaryViewModel);
            }

            foreach (IPluggableWizardExtension extension in this.wizardExtensions)
            {
                pluggableSummaryViewModel = extension.GetWizardSummaryViewModel();
                if (pluggableSummaryViewModel != null)
                {
                    viewModel.AddModel(pluggableSummaryViewModel);
                }
            }

            // Null means no summary page; the derived wizard's summary comes before the
            // extensions' summaries.
            if (viewModel.Count > 0)
            {
                return new WizardPageSummary(viewModel);
            }

            return null;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return new ErrorViewModel();
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase a chance to initialize the controller.
        /// </summary>
        protected virtual void InitializePluggableController()
        {
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase a chance to initialize the wizard.
        /// </summary>
        protected virtual void InitializePluggableWizard()
        {
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase to return valid wizard pages.
        /// </summary>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        protected virtual IList<WizardPageBase> GetPluggableContentPages()
        {
            return null;
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase to return a valid review settings page.
        /// </summary>
        /// <returns>
        /// The <see cref="ReviewSettingsViewModelBase"/>.
        /// </returns>
        protected virtual ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return null;
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase to return a valid creating page view model.
        /// </summary>
        /// <returns>
        /// The <see cref="CreatingViewModel"/>.
        /// </returns>
        protected virtual CreatingViewModel GetPluggableCreatingViewModel()
        {
            return null;
        }

        /// <summary>
        /// Allows the command wizard deriving from PluggableWizardControllerBase to return a valid summary page view model.
        /// </summary>
        /// <returns>
        /// The <see cref="SummaryViewModelBase"/>.
        /// </returns>
        protected virtual SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            return null;
        }

        /// <summary>
        /// Returns the mode the Pluggable Scope Node operated in.
        /// </summary>
        /// <returns>
        /// The <see cref="OperationMode"/>.
        /// </returns>
        protected OperationMode GetPluggableScopeNodeMode()
        {
            // Full is returned when the scope node is not an IPluggableScopeNode.
            var operationMode = OperationMode.Full; // Return the default
            var pluggableScopeNode = this.ScopeNode as IPluggableScopeNode;
            if (pluggableScopeNode != null)
            {
                operationMode = pluggableScopeNode.Mode;
            }

            return operationMode;
        }
    }
}
