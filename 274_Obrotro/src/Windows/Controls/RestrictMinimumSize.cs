using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// This is a helper decorator class that can be used to restrict the minimum
    /// size of the decorated object.
    /// </summary>
    public class RestrictMinimumSize : Decorator
    {
        /// <summary>
        /// Overridden to capture the new size and call children's measure with it.
        /// </summary>
        /// <param name="arrangeSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // The child is re-measured only when the arranged size changes. Measuring with the
            // arranged size lets the next measure cap the child at what it was actually given.
            if (_mLastArrangeSize != arrangeSize)
            {
                _mLastArrangeSize = arrangeSize;
                base.MeasureOverride(arrangeSize);
            }
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        /// Overridden to avoid requesting a minimum size.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Avoid asking for a minimum child size; measure the child with the
            // smaller of the constraint and the size captured in ArrangeOverride.
            base.MeasureOverride(new Size(Math.Min(_mLastArrangeSize.Width, constraint.Width),
                                          Math.Min(_mLastArrangeSize.Height, constraint.Height)));

            // Reports no desired size, so the parent is never pushed to fit the child's minimum.
            return Size.Empty;
        }

        /// <summary>
        /// Starts at infinity, so the first measure is limited only by the incoming constraint.
        /// </summary>
        private Size _mLastArrangeSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
    }
}
