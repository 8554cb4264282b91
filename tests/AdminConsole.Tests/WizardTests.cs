/*
 * Tests the wizard dialog's Next and Back commands, GridViewModel's column update and the
 * aggregated creating step. The Navigate handler does the dialog control's part and shows the page
 * at WizardStep after each command. Page and Step are minimal view models: Page is always valid
 * and sets how far Next moves, and Step fails on its first show when asked to.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.ViewModels;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The wizard dialog's view model stepping through its pages with its Next and Back commands, and
    /// the view models that its pages are made of.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void NextSkipsThePagesThatAPageStepsOverAndBackReturnsOverThemToo()
        {
            var wizard = new WizardDialogViewModel(null);
            // The step sizes are 1, 2, 1, 1. Next from step 0 moves 1, to step 1; Next from there
            // moves 2, to step 3, passing step 2; Back then returns to step 1.
            var pages = new List<Page> { new Page(1), new Page(2), new Page(1), new Page(1) };
            foreach (Page page in pages)
            {
                wizard.AddPage(new WizardPageBase { DataContext = page });
            }
            // What the dialog control does when the view model navigates: show the page at WizardStep.
            wizard.Navigate += (sender, e) => wizard.CurrentWizardPageViewModel = (IWizardViewModel)wizard.WizardPageList[wizard.WizardStep].DataContext;
            // The first page is set directly; the handler above sets the later ones from
            // WizardStep.
            wizard.CurrentWizardPageViewModel = pages[0];

            var visited = new List<int>();
            wizard.NextCommand.Execute(null);
            visited.Add(wizard.WizardStep);
            wizard.NextCommand.Execute(null);
            visited.Add(wizard.WizardStep);
            wizard.BackCommand.Execute(null);
            visited.Add(wizard.WizardStep);

            Assert.Equal(new[] { 1, 3, 1 }, visited);
            // After Back, WizardStep is 1, so the handler showed the second page.
            Assert.Same(pages[1], wizard.CurrentWizardPageViewModel);
            // The page that the first Next left is marked completed.
            Assert.True(pages[0].IsCompletedPage);
        }

        [Fact]
        public void UpdatingAColumnWithItselfKeepsItsValues()
        {
            var grid = new GridViewModel();
            var column = new GridColumnViewModel("servers") { Name = "Servers" };
            column.AddValue("a");
            column.AddValue("b");

            // The same column is added twice, so the second call updates a column that is already
            // in the grid.
            grid.AddUpdateColumn(column);
            grid.AddUpdateColumn(column);

            // FindColumn is given the Name value, "Servers", not the constructor's argument. Its
            // values stay a and b, neither doubled nor cleared.
            Assert.Equal(new[] { "a", "b" }, grid.FindColumn("Servers").GetValues());
        }

        [Fact]
        public void ACreatingStepThatFailedAndIsShownAgainCompletesOnce()
        {
            // FailFirst makes this step raise an error on its first show and complete on its
            // second.
            var first = new Step { FailFirst = true };
            var second = new Step();
            var creating = new AggregatingCreatingViewModel();
            creating.AddModel(first);
            creating.AddModel(second);
            int completed = 0, errored = 0;
            creating.Completed += (sender, e) => completed++;
            creating.Errored += (sender, e) => errored++;

            // The first step fails; shown again, both steps complete.
            creating.OnShow();
            // On the second show the first step's count reaches 2, so it completes, and then the
            // second step runs.
            creating.OnShow();

            Assert.Equal(1, errored);
            Assert.Equal(1, completed);
            // The second step was shown once, so the first show stopped at the failing step.
            Assert.Equal(1, second.Shown);
        }

        public class Page : WizardPageViewModelBase
        {
            public Page(int forwardStepSize)
            {
                // Next moves forward by this many pages, and Back returns over the same pages.
                WizardPageForwardStepSize = forwardStepSize;
                // HasAllData and IsValid are both set, so nothing on the page holds back Next.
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

        public class Step : CreatingViewModel
        {
            public bool FailFirst;

            public int Shown;

            public override void OnShow()
            {
                Shown++;
                // The check on Shown makes only the first show fail; each later show completes.
                if (FailFirst && Shown == 1)
                {
                    RaiseError(new WizardErrorEventArgs("failed"));
                }
                else
                {
                    RaiseCompleted();
                }
            }
        }
    }
}
