/*
 * Values 0 to 3; each name pairs a boolean with Collapsed or Hidden visibility.
 */
namespace Obrotro.Windows.Controls;

public enum BooleanToVisibilityConverterMode : int {
    FalseCollapsed,
    FalseHidden,
    TrueCollapsed,
    TrueHidden
}
