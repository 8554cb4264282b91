using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Decorator that arranges its child on whole pixels of the layout root.
    /// </summary>
    public class PixelAlignmentControl : Decorator
    {
        /// <summary>
        /// Arrange the child shifted by less than a pixel so that it lands on a whole pixel.
        /// </summary>
        /// <param name="arrangeSize">The arrange size.</param>
        /// <returns>The final size.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Find out how off we are from the pixel alignment in the layout root.
            FrameworkElement layoutRoot = this.GetLayoutRoot();

            // Determine where the controls layout root is, in relation to the actual layout root. We can then determine
            // a relative offset for this control.
            Point tl = this.TransformToAncestor(layoutRoot).Transform(new Point(0, 0));

            // Calculate the fractional part.
            double xDisplacement = tl.X - System.Math.Floor(tl.X);
            // Floor keeps the fraction in the range 0 to just under 1 even for negative positions,
            // for example -2.3 gives 0.7.
            double yDisplacement = tl.Y - System.Math.Floor(tl.Y);

            // The offset rounds to the nearest whole pixel: a fraction of 0.3 moves the child back
            // by 0.3 and 0.7 moves it forward by 0.3, so the shift never exceeds half a pixel.
            UIElement child = this.Child;
            if (child != null)
            {
                child.Arrange(new Rect(
                    xDisplacement < 0.5 ? -xDisplacement : 1.0 - xDisplacement,
                    yDisplacement < 0.5 ? -yDisplacement : 1.0 - yDisplacement,
                    arrangeSize.Width,
                    arrangeSize.Height));
            }

            // The reported size ignores the shift, so the child may overhang this decorator by up
            // to half a pixel.
            return arrangeSize;
        }

        /// <summary>
        /// Measures the control and its content.
        /// </summary>
        /// <param name="constraint">The constraint measurement.</param>
        /// <returns>The amount of space the control needs to render itself and its content.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = this.Child;
            if (child != null)
            {
                // The decorator adds nothing of its own, so its desired size is exactly the
                // child's.
                child.Measure(constraint);

                return new Size(child.DesiredSize.Width, child.DesiredSize.Height);
            }
            else
            {
                // An empty decorator asks for no space.
                return new Size();
            }
        }

        /// <summary>
        /// Gets the root element of the application.
        /// </summary>
        /// <returns>The root element.</returns>
        private FrameworkElement GetLayoutRoot()
        {
            // Find the top-most visual.
            FrameworkElement result = this;
            FrameworkElement currentFrameworkElement;
            // Climbs until the parent is null or is not a FrameworkElement, so the result is the
            // highest FrameworkElement ancestor and can be this element itself, in which case the
            // offset is zero.
            while ((currentFrameworkElement = VisualTreeHelper.GetParent(result) as FrameworkElement) != null)
            {
                result = currentFrameworkElement;
            }

            return result;
        }
    }
}
