/*
 * Input kinds numbered 0 to 2: Any, Integer and Decimal.
 */
namespace Obrotro.Windows.Controls;

public enum NumericTextBoxType : int {
    Any,
    Integer,
    Decimal
}
