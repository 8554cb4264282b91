using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The wizard dialog's view model stepping through its pages with its Next and Back commands.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void NextSkipsThePagesThatAPageStepsOverAndBackReturnsOverThemToo()
        {
            var wizard = new WizardDialogViewModel(null);
            var pages = new List<Page> { new Page(1), new Page(2), new Page(1), new Page(1) };
            foreach (Page page in pages)
            {
                wizard.AddPage(new WizardPageBase { DataContext = page });
            }
            // What the dialog control does when the view model navigates: show the page at WizardStep.
            wizard.Navigate += (sender, e) => wizard.CurrentWizardPageViewModel = (IWizardViewModel)wizard.WizardPageList[wizard.WizardStep].DataContext;
            wizard.CurrentWizardPageViewModel = pages[0];

            var visited = new List<int>();
            wizard.NextCommand.Execute(null);
            visited.Add(wizard.WizardStep);
            wizard.NextCommand.Execute(null);
            visited.Add(wizard.WizardStep);
            wizard.BackCommand.Execute(null);
            visited.Add(wizard.WizardStep);

            Assert.Equal(new[] { 1, 3, 1 }, visited);
            Assert.Same(pages[1], wizard.CurrentWizardPageViewModel);
            Assert.True(pages[0].IsCompletedPage);
        }

        public class Page : WizardPageViewModelBase
        {
            public Page(int forwardStepSize)
            {
                WizardPageForwardStepSize = forwardStepSize;
                HasAllData = true;
            }

            public override string DisplayName
            {
                get { return "Page"; }
            }

            public override void UpdateIsValidFlags()
            {
                IsValid = true;
            }

            public override void OnShow()
            {
            }
        }
    }
}
