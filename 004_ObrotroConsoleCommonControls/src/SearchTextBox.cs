/*
 * A templated search box exposing a two-way Text, help text, read-only and cancel settings, and
 * two commands for its template to bind. Releasing Enter anywhere inside the control runs
 * SearchCommand with a null parameter. When the control gains focus it passes focus on to the
 * template's PART_InfoBox. Only these two behaviours live in code; the rest is stored for the
 * template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls
{
 public class SearchTextBox : Control
  {
    #region Dependecy Properties

    public static readonly DependencyProperty SearchCommandProperty =
      DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(SearchTextBox), new UIPropertyMetadata(null));
    /// <summary>
    /// Two-way by default, so a plain binding receives what the user types without setting Mode.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
      DependencyProperty.Register("Text", typeof(string), typeof(SearchTextBox), new FrameworkPropertyMetadata(string.Empty) { BindsTwoWayByDefault = true });
    public static readonly DependencyProperty HelpTextProperty =
      DependencyProperty.Register("HelpText", typeof(string), typeof(SearchTextBox), new UIPropertyMetadata(string.Empty));
    /// <summary>
    /// Stored only; the template decides how CancelCommand and ShowCancel are used.
    /// </summary>
    public static readonly DependencyProperty CancelCommandProperty =
      DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(SearchTextBox), new UIPropertyMetadata(null));
    public static readonly DependencyProperty IsReadOnlyProperty =
      DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(SearchTextBox), new UIPropertyMetadata(false));
    public static readonly DependencyProperty ShowCancelProperty =
      DependencyProperty.Register("ShowCancel", typeof(bool), typeof(SearchTextBox), new UIPropertyMetadata(false));

    #endregion

    #region Operation

    public SearchTextBox()
    {
      PreviewKeyUp += SearchTextBoxPreviewKeyUp;
    }

    /// <summary>
    /// Listens on key-up, not key-down, and marks Enter handled only when a command is set; without
    /// one, Enter passes on.
    /// </summary>
    private void SearchTextBoxPreviewKeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return && SearchCommand != null)
      {
        SearchCommand.Execute(null);
        e.Handled = true;
      }
    }

    static SearchTextBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // The focus handler is hooked once the template is applied, because it needs the template to
      // find the inner box.
      GotFocus += SearchTextBoxGotFocus;
    }

    /// <summary>
    /// GotFocus is routed, so this also runs when focus lands inside the template; if PART_InfoBox
    /// is missing or not an InfoTextBox, nothing happens.
    /// </summary>
    private void SearchTextBoxGotFocus(object sender, RoutedEventArgs e)
    {
      if (Template.FindName("PART_InfoBox", this) is InfoTextBox box)
        box.Focus();
    }
    #endregion

    #region Public Proptert Setters/Getters

    public ICommand SearchCommand
    {
      get { return (ICommand)GetValue(SearchCommandProperty); }
      set { SetValue(SearchCommandProperty, value); }
    }

    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    public string HelpText
    {
      get { return (string)GetValue(HelpTextProperty); }
      set { SetValue(HelpTextProperty, value); }
    }

    public ICommand CancelCommand
    {
      get { return (ICommand)GetValue(CancelCommandProperty); }
      set { SetValue(CancelCommandProperty, value); }
    }

    public bool IsReadOnly
    {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }

    public bool ShowCancel
    {
      get { return (bool)GetValue(ShowCancelProperty); }
      set { SetValue(ShowCancelProperty, value); }
    }
    #endregion
  }
}
