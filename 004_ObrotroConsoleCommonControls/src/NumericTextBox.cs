/*
 * A templated integer input whose nullable Numeric value is kept in sync with the text of the
 * template's PART_TextBox, in both directions. Typing is limited to digits, plus a minus sign when
 * MinValue is negative. Pastes are checked as whole integers. Text edits parse into Numeric and
 * Numeric changes rewrite the text, with _updatingText stopping each from feeding the other. The
 * Up/Down commands and arrow keys step the value within MinValue..MaxValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Console.CommonControls.Commands;

namespace Obrotro.Console.CommonControls
{
 public class NumericTextBox : Control
  {
    private InfoTextBox _infoTextBox;
    /// <summary>
    /// Set while a text edit is pushed into Numeric, so OnValueChanged does not write the text
    /// back; e.g. typing "007" sets Numeric to 7 but leaves "007" and the caret as typed.
    /// </summary>
    private bool _updatingText;

    #region Value Dependency Properties
    public static readonly DependencyProperty MaxValueProperty =
      DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericTextBox),
                                  new UIPropertyMetadata(int.MaxValue, LimitsChanged));

    public static readonly DependencyProperty MinValueProperty =
      DependencyProperty.Register("MinValue", typeof(int), typeof(NumericTextBox),
            new PropertyMetadata(int.MinValue, LimitsChanged));

    public static readonly DependencyProperty NumericProperty =
      DependencyProperty.Register("Numeric", typeof(int?), typeof(NumericTextBox),
        new FrameworkPropertyMetadata(0, OnNumericChanged) { BindsTwoWayByDefault = true });
    #endregion

    #region UI Properties
    public static readonly DependencyProperty HelpTextProperty =
      DependencyProperty.Register("HelpText", typeof(string), typeof(NumericTextBox), new UIPropertyMetadata(string.Empty));

    public static readonly DependencyProperty TextBoxWidthProperty =
      DependencyProperty.Register("TextBoxWidth", typeof(double), typeof(NumericTextBox), new UIPropertyMetadata(double.NaN));

    public static readonly DependencyProperty ShowNumberSpinnerProperty =
      DependencyProperty.Register("ShowNumberSpinner", typeof(bool), typeof(NumericTextBox), new UIPropertyMetadata(true));
    #endregion

    static NumericTextBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBox), new FrameworkPropertyMetadata(typeof(NumericTextBox)));
    }

    #region Numeric Textbox Value Dependency Property Implementation
    public int MaxValue
    {
      get { return (int)GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    /// <summary>
    /// Re-clamps the current value when either limit changes; e.g. with Numeric 15, setting
    /// MaxValue to 10 makes Numeric 10, while a null value stays null.
    /// </summary>
    private static void LimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var numericTextBox = d as NumericTextBox;
      if (numericTextBox != null)
        numericTextBox.SetNumeric(numericTextBox.Numeric);
    }

    /// <summary>
    /// Rewrites the text for changes that did not come from typing; a caret at the end stays at the
    /// end of the new text, otherwise it keeps its index, e.g. "99" with the caret at 2, stepped
    /// up, becomes "100" with the caret at 3.
    /// </summary>
    private void OnValueChanged()
    {
      if (_updatingText)
      {
        return;
      }
      if (_infoTextBox != null)
      {
        int caretIndex = _infoTextBox.CaretIndex;
        bool caretAtEnd = caretIndex == _infoTextBox.Text.Length;
        _infoTextBox.Text = Numeric.HasValue ? Numeric.Value.ToString() : string.Empty;
        _infoTextBox.CaretIndex = caretAtEnd ? _infoTextBox.Text.Length : caretIndex;
      }
    }

    public int MinValue
    {
      get { return (int)GetValue(MinValueProperty); }
      set { SetValue(MinValueProperty, value); }
    }

    public int? Numeric
    {
      get { return (int?)GetValue(NumericProperty); }
      set { SetValue(NumericProperty, value); }
    }

    private static void OnNumericChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var numericTextBox = d as NumericTextBox;
      if (numericTextBox != null)
        numericTextBox.OnValueChanged();
    }
    #endregion

    #region UI Dependency Properties Implementation

    public string HelpText
    {
      get { return (string)GetValue(HelpTextProperty); }
      set { SetValue(HelpTextProperty, value); }
    }

    public double TextBoxWidth
    {
      get { return (double)GetValue(TextBoxWidthProperty); }
      set { SetValue(TextBoxWidthProperty, value); }
    }

    public bool ShowNumberSpinner
    {
      get { return (bool)GetValue(ShowNumberSpinnerProperty); }
      set { SetValue(ShowNumberSpinnerProperty, value); }
    }
    #endregion

    #region Commands
    /// <summary>
    /// Increases the assigned value to the Numeric textbox by 1
    /// </summary>
    public ICommand NumericUpCommand { get; private set; }

    /// <summary>
    /// Decreases the assigned value to the Numeric textbox by 1
    /// </summary>
    public ICommand NumericDownCommand { get; private set; }
    #endregion

    #region Operation
    public NumericTextBox()
    {
      CreateCommands();
    }

    /// <summary>
    /// Handlers are taken off any previous part before the lookup, so a reapplied template does not
    /// leave the old box driving this control.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      if (_infoTextBox != null)
      {
        _infoTextBox.PreviewKeyDown -= InfoTextBoxPreviewKeyDown;
        _infoTextBox.PreviewTextInput -= InfoTextBoxPreviewTextInput;
        _infoTextBox.TextChanged -= NumericTextChanged;
      }
      _infoTextBox = Template.FindName("PART_TextBox", this) as InfoTextBox;
      if (_infoTextBox != null)
      {
        _infoTextBox.PreviewKeyDown += InfoTextBoxPreviewKeyDown;
        _infoTextBox.PreviewTextInput += InfoTextBoxPreviewTextInput;
        // The text is filled before TextChanged is hooked, so this initial fill does not run
        // NumericTextChanged.
        _infoTextBox.Text = Numeric.HasValue ? Numeric.Value.ToString() : string.Empty;
        _infoTextBox.TextChanged += NumericTextChanged;
        DataObject.AddPastingHandler(_infoTextBox, OnPasteEvent);

        var numberUpBinding = new KeyBinding { Command = NumericUpCommand, Key = Key.Up };
        _infoTextBox.InputBindings.Add(numberUpBinding);
        var numberDownBinding = new KeyBinding { Command = NumericDownCommand, Key = Key.Down };
        _infoTextBox.InputBindings.Add(numberDownBinding);

        InputMethod.SetIsInputMethodEnabled(_infoTextBox, false);
      }
    }

    private static void InfoTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Space)
        e.Handled = true;
    }

    /// <summary>
    /// Runs the control's own preview handling first, then rejects anything but exactly one digit,
    /// or one '-' when MinValue is negative; the minus is accepted at any position.
    /// </summary>
    private void InfoTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      OnPreviewTextInput(e);
      if (string.IsNullOrEmpty(e.Text) || e.Text.Length > 1 || !ValidChar(e.Text[0]))
        e.Handled = true;
    }

    /// <summary>
    /// Empty text becomes null and a parsable integer becomes the value; text that does not parse,
    /// such as a lone "-" or a number beyond the int range, leaves Numeric unchanged, and values
    /// set here are not clamped.
    /// </summary>
    private void NumericTextChanged(object sender, TextChangedEventArgs e)
    {
      if (string.IsNullOrEmpty(_infoTextBox.Text))
      {
        _updatingText = true;
        Numeric = null;
        _updatingText = false;
        return;
      }
      int numericValue;
      if (int.TryParse(_infoTextBox.Text, out numericValue))
      {
        _updatingText = true;
        Numeric = numericValue;
        _updatingText = false;
      }
    }

    /// <summary>
    /// Non-text data only marks the event handled; unparsable text, or a negative number when
    /// MinValue is not negative, becomes empty text so nothing is inserted, e.g. "12a", or "-5"
    /// with MinValue 0.
    /// </summary>
    private void OnPasteEvent(object sender, DataObjectPastingEventArgs e)
    {
      var clipboard = e.DataObject.GetData(DataFormats.UnicodeText) as string;
      if (clipboard == null)
      {
        e.Handled = true;
        return;
      }
      int number;
      if (!int.TryParse(clipboard, out number) || !MinusSignAllowed && number < 0)
        e.DataObject = new DataObject(DataFormats.UnicodeText, string.Empty);
    }

    private bool ValidChar(char c)
    {
      return c >= '0' && c <= '9' || MinusSignAllowed && c == '-';
    }

    /// <summary>
    /// True only when MinValue is negative; both the typing filter and the paste check use it.
    /// </summary>
    private bool MinusSignAllowed
    {
      get
      {
        bool minusSignAllowed = MinValue < 0;
        return minusSignAllowed;
      }
    }

    private void CreateCommands()
    {
      NumericUpCommand = new SimpleCommand(NumberUp);
      NumericDownCommand = new SimpleCommand(NumberDown);
    }

    /// <summary>
    /// From an empty box both directions start at MinValue; e.g. with limits 1..5, null goes to 1,
    /// and 5 stepped up gives 6, clamped to 5.
    /// </summary>
    private void NumberDown()
    {
      SetNumeric(Numeric.HasValue ? Numeric.Value - 1 : MinValue);
    }

    private void NumberUp()
    {
      SetNumeric(Numeric.HasValue ? Numeric.Value + 1 : MinValue);
    }

    /// <summary>
    /// Clamping is Max with MinValue, then Min with MaxValue, so if MinValue exceeds MaxValue the
    /// result is MaxValue.
    /// </summary>
    private void SetNumeric(int? value)
    {
      if (value.HasValue)
        Numeric = Math.Min(Math.Max(value.Value, MinValue), MaxValue);
      else
        Numeric = null;
    }
    #endregion
  }
}
