/*
 * Times a UI operation from construction to disposal, so a using block around the work measures
 * it; on disposal it compares the elapsed milliseconds with a limit that defaults to 500.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.Console.Common
{
    public sealed class UIResponseTimer : IDisposable
    {
        private const long MaxUiDelay = 500;
        private readonly long _maxDelay;

        private readonly Stopwatch _timer;
        private readonly string _uiName;

        public UIResponseTimer(string uiName) : this(MaxUiDelay, uiName)
        {
            
        }

        public UIResponseTimer(long maxDelay, string uiName)
        {
            _timer = new Stopwatch();
            _timer.Start();
            _maxDelay = maxDelay;
            _uiName = uiName;
        }

            public void Dispose()
            {
                _timer.Stop();

                long elapsed = _timer.ElapsedMilliseconds;
                // Only times strictly above the limit take this branch; exactly 500 ms with the
                // default limit does not.
                if (elapsed > _maxDelay)
                {
                    string.Format(CultureInfo.InvariantCulture, "UI Operation '{0}' took took longer than {1}ms ({2}ms)", _uiName, _maxDelay, elapsed);
                }

        }
    }
}
