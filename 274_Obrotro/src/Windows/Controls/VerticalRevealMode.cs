/*
 * Vertical reveal directions, numbered from None at 0 to FromCenterToEdge at 3.
 */
namespace Obrotro.Windows.Controls;

public enum VerticalRevealMode : int {
    None,
    FromTopToBottom,
    FromBottomToTop,
    FromCenterToEdge
}
