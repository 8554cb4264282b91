namespace Obrotro.Console.CommonControls {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for ProgressSpinner.xaml.
    /// </summary>
    public partial class ProgressSpinner {
        /// <summary>
        /// Dependency property for DotBrush.
        /// </summary>
        public static readonly DependencyProperty DotBrushProperty =
            DependencyProperty.Register("DotBrush", typeof(Brush), typeof(ProgressSpinner), new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Each storyboard shares its index with the flag in _runningStoryboards, and nextFade
        /// cycles through those same indices.
        /// </summary>
        private readonly IList<Storyboard> _storyboards;
        private readonly bool[] _runningStoryboards;
        private int nextFade;
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Initializes a new instance of the ProgressSpinner class.
        /// </summary>
        public ProgressSpinner() {
            InitializeComponent();

            // Store the storyboards in a list
            _storyboards = new List<Storyboard>();
            for (int fade = 1; fade <= 8; fade++) {
                _storyboards.Add((Storyboard)FindResource("Fade" + fade));
            }

            // Keep track of whether a storyboard is running
            _runningStoryboards = new bool[_storyboards.Count];

            // With 8 spokes at 0.1 s per tick, each spoke restarts every 0.8 s, the same as its
            // fade duration, so a trail of dimming spokes follows the brightest one.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.1) };
            _timer.Tick += Tick;

            // The timer runs only while the control is visible, and Unloaded stops it even if the
            // control never became hidden.
            IsVisibleChanged += (s, e) => StartStopTimer();

            Loaded += (s, e) => StartStopTimer();
            Unloaded += (s, e) => StopTimer();

            // If using high contrast, override the DotBrush xaml resource with the theme's
            // ControlTextBrush. Note that the resolution of container->theme->SystemColors->user defaults
            // is possible, but the user default is typically not updated when Windows switches to/from
            // High Contrast themes.
            if (SystemParameters.HighContrast) {
                // High contrast is checked only here, so a theme switch after construction does
                // not recolour this spinner.
                DotBrush = SystemColors.ControlTextBrush;
            }
        }

        private void StartStopTimer() {
            if (IsVisible) {
                StartTimer();
            }
            else {
                StopTimer();
            }
        }

        /// <summary>
        /// Stopping also removes every running fade, so all spokes drop back to their base opacity
        /// of 0.15.
        /// </summary>
        private void StopTimer() {
            if (_timer.IsEnabled) {
                _timer.Stop();
                for (int fade = 0; fade < _storyboards.Count; fade++) {
                    StopStoryboard(fade);
                }
            }
        }

        private void StartTimer() {
            if (!_timer.IsEnabled) {
                _timer.Start();
            }
        }

        private void Tick(object sender, EventArgs e) {
            int fade = nextFade;
            // Removing first makes Begin restart the fade from 1 instead of stacking a second
            // animation.
            StopStoryboard(fade);

            // The this parameter is required since the animations are targeted directly at the spokes.
            // This means that they need to know what object they are using as their xaml scope.
            _storyboards[fade].Begin(this, true);
            // Begin was called as controllable, so Remove can stop it later; the flag records that
            // it needs removing.
            _runningStoryboards[fade] = true;

            // Wraps from the last spoke back to 0, for example 7 goes to 0.
            nextFade = (fade + 1) % _storyboards.Count;
        }

        private void StopStoryboard(int fade) {
            if (!_runningStoryboards[fade]) {
                return;
            }

            // Stop the storyboard and explicitly remove it.
            _storyboards[fade].Remove(this);
            _runningStoryboards[fade] = false;
        }

        /// <summary>
        /// Gets or sets DotBrush, the color of the spinner.
        /// </summary>
        public Brush DotBrush {
            get { return (Brush)GetValue(DotBrushProperty); }
            set { SetValue(DotBrushProperty, value); }
        }
    }
}
