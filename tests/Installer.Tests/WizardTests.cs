/*
 * Drives the Wizard through pages set up with callbacks, pressing buttons through Press so a
 * command runs only when CanExecute allows. After each step it checks the selected page,
 * completion, and button visibility, text and default state. The first test covers an unselectable
 * first page, a licence page gated by a captured flag, a Summary page with a renamed Next button,
 * and a Commit page whose selection counts installs. The second shows a page's own callbacks
 * refusing to let the wizard move on.
 */
using Obrotro.Windows.Controls.PropertyEditors;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The wizard frame of the installer's user interface, with pages set up the way its main view
    /// model sets them up (selectability and button overrides from each page's UpdateAction).
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void WizardStepsThroughTheSelectablePagesWithEachPagesButtons()
        {
            // These locals are captured by the page lambdas. After changing eulaAccepted, the test
            // calls Update so the EULA page's UpdateAction reads the new value.
            bool eulaAccepted = false;
            int installs = 0;
            bool finished = false;
            var wizard = new Wizard { IsOrientationPaneVisible = false };
            // finished is set only through this callback and is checked after Finish is pressed.
            wizard.FinishFunc = w => finished = true;
            var pages = new[]
            {
                new WizardPage { Name = "AlreadyInstalled", FinishButton = { IsVisible = true, IsEnabled = true }, UpdateAction = page => page.IsSelectable = false },
                new WizardPage { Name = "EULA", BackButton = { IsVisible = false }, FinishButton = { IsVisible = false }, UpdateAction = page => page.NextButton.IsEnabled = eulaAccepted },
                new WizardPage { Name = "Summary", NextButton = { Text = "Install" }, FinishButton = { IsVisible = false } },
                new WizardPage
                {
                    Name = "Commit",
                    BackButton = { IsVisible = false },
                    NextButton = { IsVisible = false },
                    SelectedAction = page => installs++,
                    UpdateAction = page => page.FinishButton.IsEnabled = page.FinishButton.IsVisible = installs > 0
                }
            };
            wizard.InitializePages(pages);
            // Start skips AlreadyInstalled, whose UpdateAction marks it unselectable, and selects
            // the EULA page.
            wizard.Start();

            Assert.Equal("EULA", wizard.SelectedPage.Name);
            Assert.False(wizard.BackButton.EffectiveIsVisible);
            // EULA sets no Next text of its own, so the wizard's default text shows.
            Assert.Equal("_NEXT >>", wizard.NextButton.EffectiveText);
            // Next is disabled while eulaAccepted is false, so Press does nothing and Cancel stays
            // the default button.
            Press(wizard.NextButton);
            Assert.Equal("EULA", wizard.SelectedPage.Name);
            Assert.True(wizard.CancelButton.IsDefault);

            eulaAccepted = true;
            wizard.Update();
            Assert.True(wizard.NextButton.IsDefault);
            // Moving to Summary marks the EULA page as completed.
            Press(wizard.NextButton);
            Assert.Equal("Summary", wizard.SelectedPage.Name);
            Assert.True(pages[1].IsCompleted);
            Assert.Equal("Install", wizard.NextButton.EffectiveText);
            Assert.False(wizard.FinishButton.EffectiveIsEnabled);

            // Back goes to the licence page; before it only the unselectable first page, so no Back there.
            Press(wizard.BackButton);
            Assert.Equal("EULA", wizard.SelectedPage.Name);
            Assert.False(wizard.BackButton.EffectiveIsEnabled);
            // Two presses go EULA → Summary → Commit; selecting Commit runs its SelectedAction
            // once, so installs becomes 1.
            Press(wizard.NextButton);
            Press(wizard.NextButton);

            Assert.Equal("Commit", wizard.SelectedPage.Name);
            Assert.Equal(1, installs);
            // Commit's UpdateAction makes Finish both visible and enabled once installs > 0.
            Assert.True(wizard.FinishButton.EffectiveIsEnabled && wizard.FinishButton.IsDefault);
            Assert.False(wizard.NextButton.EffectiveIsVisible);
            Press(wizard.FinishButton);
            Assert.True(finished);
        }

        [Fact]
        public void PageThatRefusesKeepsTheWizardWhereItIs()
        {
            bool leave = false;
            bool wizardAsked = false;
            // wizardAsked shows whether the wizard-level NextFunc was ever reached.
            var wizard = new Wizard { NextFunc = w => wizardAsked = true };
            var first = new WizardPage { Name = "First", NextFunc = page => leave };
            var second = new WizardPage { Name = "Second", PreviewDeselectFunc = page => false };
            var third = new WizardPage { Name = "Third" };
            wizard.InitializePages(new[] { first, second, third });
            wizard.Start();

            // The first page's NextFunc returns false, so the wizard stays put and its own
            // NextFunc is never called.
            Press(wizard.NextButton);
            Assert.Same(first, wizard.SelectedPage);
            Assert.False(wizardAsked);

            leave = true;
            // The first press reaches Second; the second press is blocked by Second's
            // PreviewDeselectFunc, and the page is left uncompleted.
            Press(wizard.NextButton);
            Press(wizard.NextButton);
            Assert.Same(second, wizard.SelectedPage);
            Assert.False(second.IsCompleted);
        }

        /// <summary>
        /// As a view's button does: the command runs only when it can execute.
        /// </summary>
        private static void Press(PropertyEditorButton button)
        {
            if (button.Command.CanExecute(null))
            {
                button.Command.Execute(null);
            }
        }
    }
}
