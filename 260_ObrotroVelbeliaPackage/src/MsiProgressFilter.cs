/*
 * Converts raw MSI progress ticks into 0.1 steps on a 0 to 1000 scale and passes them to Counter,
 * which must be set before the first call. A tick of 0 marks the start of a phase. The first phase
 * multiplies its total by five, the second uses its total as given, and the third jumps straight
 * to completion.
 */
namespace Obrotro.Velbelia.Package
{
    using System;
    using Obrotro.Velbelia.Common;

    /// <summary>
    /// Very, very rudimentary progress filtering class to
    /// better help with progress tracking of an MSI package.
    /// </summary>
    internal class MsiProgressFilter
    {
        private const int TotalMultiplier = 5;
        private const double Total = 1000.0;
        private const double Increment = 0.1;
        /// <summary>
        /// 1000 / 0.1 gives 10000 steps.
        /// </summary>
        private const long NumIncrements = (long) (Total / Increment);

        private int _resetCount;
        private long _rawProgressOld;
        private long _rawProgress;
        private long _rawTotal;
        private long _resolution;
        private double _progress;

        public ProgressCounter Counter { get; set; }

        public void SetProgress(long tick, long total)
        {
            if (tick == 0)
            {
                _resetCount++;

                if (_resetCount == 1)
                {
                    // Make the script run take TotalMultiplier times as long to simulate the MSI execution
                    _rawTotal = total * TotalMultiplier;
                    // Example: a total of 200000 gives _rawTotal 1000000 and a resolution of 100
                    // raw ticks per step; a total of 1000 gives 5000 / 10000 = 0, so the
                    // resolution falls back to 10.
                    long count = Convert.ToInt64(_rawTotal / NumIncrements);
                    _resolution = (count == 0) ? 10 : count;
                }
                else if (_resetCount == 2)
                {
                    _rawTotal = total;
                    long count = Convert.ToInt64(_rawTotal / NumIncrements);
                    _resolution = (count == 0) ? 10 : count;
                }
                else if (_resetCount == 3)
                {
                    _rawProgress = _rawTotal;
                }
            }
            else
            {
                _rawProgress = tick;
            }

            // Reaching the raw total sets the scale to 1000 at once; otherwise a move of more than
            // _resolution since the last report adds one 0.1 step. _progress is not reset between
            // phases.
            if (_rawProgress == _rawTotal)
            {
                _progress = Total;
                Counter.SetProgress(_progress, Total);
            }
            else if (Math.Abs(_rawProgress - _rawProgressOld) > _resolution)
            {
                _rawProgressOld = _rawProgress;
                _progress += Increment;
                Counter.SetProgress(_progress, Total);
            }
        }
    }
}
