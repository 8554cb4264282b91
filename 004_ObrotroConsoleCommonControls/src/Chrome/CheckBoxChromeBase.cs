using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Base class for the chrome for checkboxes.
    /// </summary>
    [TemplateVisualState(GroupName = "CheckStates", Name = "Unchecked")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Indeterminate")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Checked")]
    public abstract class CheckBoxChromeBase : ButtonChromeBase
    {
        /// <summary>
        /// Identifies the RenderChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderCheckedProperty =
            DependencyProperty.Register(
                "RenderChecked",
                typeof(bool?),
                typeof(CheckBoxChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the chrome container should be rendered as CheckBox checked.
        /// </summary>
        public bool? RenderChecked
        {
            get
            {
                return (bool?)this.GetValue(RenderCheckedProperty);
            }

            set
            {
                this.SetValue(RenderCheckedProperty, value);
            }
        }

        /// <summary>
        /// Updates the visual states of the chrome.
        /// </summary>
        /// <param name="useTransitions">If value is true, the transitions between the states should be animated.</param>
        protected override void UpdateStates(bool useTransitions)
        {
            // The base sets the common, focus and selection groups first; this override only adds
            // the CheckStates group, so each group still gets exactly one state.
            base.UpdateStates(useTransitions);

            // RenderChecked is nullable, so it is compared against true and false explicitly;
            // null, the third state, falls through to Indeterminate.
            if (this.RenderChecked == true)
            {
                VisualStateManager.GoToState(this, "Checked", useTransitions);
            }
            else if (this.RenderChecked == false)
            {
                VisualStateManager.GoToState(this, "Unchecked", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Indeterminate", useTransitions);
            }
        }
    }
}
