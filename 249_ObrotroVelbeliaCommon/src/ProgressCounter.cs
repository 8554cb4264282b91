/*
 * Tracks progress as a value against a total and rolls it up through a tree of counters. A leaf is
 * driven through SetProgress. A composite, one that has children, ignores SetProgress and derives
 * its figures from its children. Each change goes through SetValues: it records the increment,
 * triggers a parent re-sum when the total changed, passes only the increment upward when it did
 * not, and then raises OnUpdate.
 */
using System;
using System.Collections.ObjectModel;

namespace Obrotro.Velbelia.Common
{
    public class ProgressCounter
    {
        /// <summary>
        /// The total starts at 100, so a new leaf reports 0 of 100. A composite replaces both
        /// values with the sums of its children.
        /// </summary>
        private double _progress, _increment, _total = 100.0;
        /// <summary>
        /// _composer marks a counter that has children, and _composed marks one that has a parent.
        /// </summary>
        private bool _composer, _composed;
        private Collection<ProgressCounter> _counters = new Collection<ProgressCounter>();
        private ProgressCounter _parent;

        public ProgressCounter()
        {
            StatusText = String.Empty;
            ProgressItem = new Object();
            _total = 100.0;
        }

        public ProgressCounter(Collection<ProgressCounter> counters)
        {
            StatusText = String.Empty;
            ProgressItem = new Object();
            _composer = true;
            foreach (ProgressCounter counter in counters)
            {
                AddCounterInternal(counter);
            }
            SumProgress();
        }

        public double PercentDone 
        {
            get 
            {
                // A zero total yields 0 instead of a division by zero. For example, 30 of 120
                // gives 25.
                return _total > 0.0 ? (_progress / _total) * 100.0 : 0.0;
            }
        }

        public string StatusText
        {
            get;
            set;
        }

        public Object ProgressItem
        {
            get;
            set;
        }

        public double Progress
        {
            get
            {
                return _progress;
            }
        }

        public double LastProgressIncrement
        {
            get
            {
                return _increment;
            }
        }

        public double Total
        {
            get
            {
                return _total;
            }
        }

        public Action OnUpdate { get; set; }

        public Action OnFinish { get; set; }

        protected Action OnReset { get; set; }

        /// <summary>
        /// Adds a counter to this counter.
        /// </summary>
        /// <param name="counter">The counter.</param>
        public void AddCounter(ProgressCounter counter)
        {
            // From here on the counter's own SetProgress calls are ignored, because its figures
            // now come from its children.
            if (!_composer)
            {
                _composer = true;
            }
            // A counter that is already present is not added again, so its progress is not counted
            // twice.
            if (!_counters.Contains(counter))
            {
                AddCounterInternal(counter);
                SumProgress();
            }
        }

        /// <summary>
        /// Adds the counter.
        /// </summary>
        /// <param name="counter">The counter.</param>
        private void AddCounterInternal(ProgressCounter counter)
        {
            // When the child's total changes it raises OnReset. The parent then recomputes from
            // all of its children instead of adding the child's increment.
            counter.OnReset += () => SumProgress();
            counter.AddParent(this);
            _counters.Add(counter);
        }

        /// <summary>
        /// Addds the parent.
        /// </summary>
        /// <param name="counter">The counter.</param>
        public void AddParent(ProgressCounter counter)
        {
            if (!_composed)
            {
                _composed = true;
            }
            // Only the latest parent receives increments. Any earlier parent still re-sums when
            // this counter's total changes.
            _parent = counter;
        }
        /// <summary>
        /// Sets the progress.
        /// </summary>
        /// <param name="progress">The progress.</param>
        /// <param name="total">The total.</param>
        public void SetProgress(double progress, double total)
        {
            if (_composer)
            {
                return;
            }
            // Clamps the input to 0 ≤ progress ≤ total. For example, SetProgress(150, 100) records
            // 100 of 100 and fires OnFinish.
            if (total < 0)
            {
                total = 0;
            }
            if (progress > total)
            {
                progress = total;
            }
            else if (progress < 0)
            {
                progress = 0;
            }
            SetValues(progress, total);
        }

        /// <summary>
        /// Increments the specified inc.
        /// </summary>
        /// <param name="inc">The inc.</param>
        private void Increment(double inc)
        {
            SetValues(_progress + inc, _total);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            if (OnReset != null)
            {
                OnReset();
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        private void Update()
        {
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        private void Finish()
        {
            if (OnFinish != null)
            {
                OnFinish();
            }
        }

        /// <summary>
        /// Sums the progress.
        /// </summary>
        private void SumProgress()
        {
            double progress = 0.0, total = 0.0;
            foreach (ProgressCounter counter in _counters)
            {
                progress += counter.Progress;
                total += counter.Total;
            }
            SetValues(progress, total);
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="progress">The progress.</param>
        /// <param name="total">The total.</param>
        private void SetValues(double progress, double total)
        {
            // The increment is taken against the previous progress before that value is
            // overwritten. It is the amount passed upward.
            _increment = progress - _progress;
            _progress = progress;
            bool totalChanged = _total != total;
            if (totalChanged)
            {
                _total = total;
                // Progress is already stored at this point, so a parent that re-sums in response
                // sees the new value.
                Reset();
            }
            // This also holds when both values are zero, so a counter with a total of 0 finishes
            // at once.
            if (_total == _progress)
            {
                Finish();
            }
            // When the total changed, the parent's re-sum already includes this change, and adding
            // the increment as well would count it twice. For example, two children of 100 each
            // give a parent 200. One child set to 50 of 100 adds 50, which is 25%. The other child
            // set to 10 of 50 makes the parent re-sum to 60 of 150.
            if (_composed && !totalChanged)
            {
                _parent.Increment(_increment);
            }
            Update();
        }
    }
}
