/*
 * Keeps two views of one allow list in step: Values, a TransactionalCollection of stored strings
 * held in a TransactionalPropertyBag, and DisplayValues, an ObservableCollection of names shown to
 * the user. A change to either collection fires its handler, which maps each added or removed item
 * through ConvUtils and applies it to the other collection. Two flags stop the write-back from
 * echoing, because each handler switches off the other's flag while it edits. AddUser and
 * RemoveUser act on DisplayValues only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Obrotro;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Win32;
using System.Diagnostics;
using Obrotro.ShadowPolicyUI;

namespace Obrotro.ICAPolicies
{
    public sealed class ShadowAllowList : INotifyPropertyChanged
    {
        public ShadowAllowList(
            TransactionalCollection<System.String> initialValues)
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();

            // Values must be in the bag before OnInitialize, which reads it through the Values
            // getter to subscribe and to fill the display list.
            _properties.Set("Values", initialValues);

            OnInitialize();
        }

        #region Constructor

        private void OnInitialize()
        {
            // Both handlers are attached before the display list is filled, and the fill does not
            // write back because enableDisplayValuesChangedHandler starts as false.
            Values.InternalCollectionChanged += new NotifyCollectionChangedEventHandler(Values_CollectionChanged);
            _displayValues.CollectionChanged += new NotifyCollectionChangedEventHandler(_displayValues_CollectionChanged);
            foreach (var val in Values)
            {
                // Each item has its own try block, so a value that fails to convert is traced and
                // skipped while the rest are still shown.
                try
                {
                    var userName = ConvUtils.ConvertSidString2Name(val);
                    if (!_displayValues.Contains(userName))
                    {
                        _displayValues.Add(userName);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message + ": " + ex.Source);
                }
            }
        }
        #endregion

        private readonly ObservableCollection<string> _displayValues =
            new ObservableCollection<string>();

        public ObservableCollection<string> DisplayValues
        {
            get { return _displayValues; }
        }

        /// <summary>
        /// Starts false so that filling the display list in OnInitialize does not feed back into
        /// Values; it becomes true after the first mirrored Values change or when AddUser or
        /// RemoveUser runs.
        /// </summary>
        private bool enableDisplayValuesChangedHandler = false;
        /// <summary>
        /// Starts true so changes made directly to Values are mirrored into the display list.
        /// </summary>
        private bool enableValuesChangedHandler = true;

        void _displayValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (enableDisplayValuesChangedHandler == true)
                {
                    // Turned off while Values is edited so Values_CollectionChanged does not map
                    // the same items back into the display list.
                    enableValuesChangedHandler = false;

                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            Trace.WriteLine("_displayValues_CollectionChanged: Add");
                            // Example: adding a name converts it with ConvertName2SidString and
                            // appends the result to Values unless that exact string is already
                            // there.
                            foreach (var val in e.NewItems.Cast<String>())
                            {
                                var sid = ConvUtils.ConvertName2SidString(val);
                                if (!Values.Contains(sid))
                                {
                                    Values.Add(sid);
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            Trace.WriteLine("_displayValues_CollectionChanged: Remove");
                            foreach (var val in e.OldItems.Cast<String>())
                            {
                                var sid = ConvUtils.ConvertName2SidString(val);
                                if (Values.Contains(sid))
                                {
                                    Trace.WriteLine("_displayValues_CollectionChanged: Removing UserName: "+val);
                                    Values.Remove(sid);
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            Trace.WriteLine("_displayValues_CollectionChanged: Reset");
                            Values.Clear();
                            foreach (var val in Values)
                            {
                                var sid = ConvUtils.ConvertName2SidString(val);
                                Values.Add(sid);
                            }
                            break;
                    }
                    enableValuesChangedHandler = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message + ": " + ex.Source);
                // An exception ends the loop part way through, and the flag is restored here so
                // later Values changes are still mirrored.
                enableValuesChangedHandler = true;
            }
        }

        void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (enableValuesChangedHandler == true)
                {
                    // Turned off so the edits below to the display list are not mapped back into
                    // Values.
                    enableDisplayValuesChangedHandler = false;

                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            Trace.WriteLine("Values_CollectionChanged: Add");
                            foreach (var val in e.NewItems.Cast<String>())
                            {
                                var userName = ConvUtils.ConvertSidString2Name(val);
                                if (!_displayValues.Contains(userName))
                                {
                                    _displayValues.Add(userName);
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            Trace.WriteLine("Values_CollectionChanged: Remove");
                            foreach (var val in e.OldItems.Cast<String>())
                            {
                                var userName = ConvUtils.ConvertSidString2Name(val);
                                if (_displayValues.Contains(userName))
                                {
                                    _displayValues.Remove(userName);
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            Trace.WriteLine("Values_CollectionChanged: Reset");
                            // A Reset rebuilds the display list from the full contents of Values,
                            // and unlike the Add case it adds each converted name without a
                            // duplicate check.
                            _displayValues.Clear();
                            foreach (var val in Values)
                            {
                                var userName = ConvUtils.ConvertSidString2Name(val);
                                _displayValues.Add(userName);
                            }
                            break;
                    }
                    // Left true afterwards, so from this point display-list edits are written to
                    // Values.
                    enableDisplayValuesChangedHandler = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message + ": " + ex.Source);
            }

        }

        public bool RemoveUser(String userName)
        {
            // A null name counts as success with nothing changed.
            if (userName == null)
                return true;
            // Matching is by the exact display string, and a name not shown returns false.
            if (_displayValues.Contains(userName))
            {
                // Set before removing so the display handler converts the name and deletes the
                // stored value too.
                enableDisplayValuesChangedHandler = true;
                _displayValues.Remove(userName);
                return true;
            }
            return false;
        }

        public bool AddUser(String userName)
        {
            Trace.WriteLine("Add User");
            // The result is true in every case, including null and names already present.
            bool returnValue = true;
            if (userName == null)
                return true;

            // Example: AddUser of a name not yet shown adds it to the display list, and the
            // handler adds its converted form to Values if absent.
            if (_displayValues.Contains(userName) == false)
            {
                enableDisplayValuesChangedHandler = true;
                _displayValues.Add(userName);
                Trace.WriteLine("Added User: " + userName);
            }
            return returnValue;
        }

        private void OnGetValues()
        {
            Trace.WriteLine("OnGetValues called");
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public TransactionalCollection<String> Values
        {
            // OnGetValues only writes a trace line, so each read of Values is traced.
            get { OnGetValues(); return _properties.Get<TransactionalCollection<System.String>>("Values"); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }

        private TransactionalPropertyBag _properties;
    }
}
