/*
 * Keeps a transactional collection of SID strings (Values) and an observable collection of user
 * names (DisplayValues) in step, converting between the two with ConvUtils. The constructor stores
 * the given collection in the property bag, and OnInitialize then subscribes both change handlers
 * and fills DisplayValues from the existing SIDs. After that, a change to either collection is
 * mirrored into the other by its handler, and two flags stop each mirrored edit from being echoed
 * back. AddUser and RemoveUser edit DisplayValues by name and switch on mirroring into Values
 * first.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.Collections.ObjectModel;
using Obrotro.ShadowPolicyUI;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Obrotro.ICAPolicies
{
    public sealed class ShadowDenyList : INotifyPropertyChanged // No Dirtyable: we don't want to keep track of dirtyness
    {
        // Member variables
        TransactionalPropertyBag _properties;
        /// <summary>
        /// Gates _displayValues_CollectionChanged. It starts false, so the names OnInitialize adds
        /// are not written back to Values. It becomes true through AddUser, RemoveUser or the end
        /// of a Values_CollectionChanged pass, and Values_CollectionChanged sets it false while it
        /// edits DisplayValues.
        /// </summary>
        bool enableDisplayValuesChangedHandler = false;
        readonly ObservableCollection<string> _displayValues = new ObservableCollection<string>();
        /// <summary>
        /// Gates Values_CollectionChanged. _displayValues_CollectionChanged clears it while it adds
        /// or removes SIDs, so those edits are not turned back into name changes.
        /// </summary>
        bool enableValuesChangedHandler = true;
        
        #region Properties

        public StateDefault State
        {
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        /// <summary>
        /// Has no setter, so the collection itself is set only by the constructor. Callers change
        /// its contents instead, and Values_CollectionChanged mirrors those changes into
        /// DisplayValues.
        /// </summary>
        public TransactionalCollection<string> Values 
        {
            get { return this._properties.Get<TransactionalCollection<string>>("Values"); }
        }


        #endregion // Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The given collection becomes the Values entry as it stands, and its names are filled into
        /// DisplayValues.
        /// </summary>
        public ShadowDenyList(TransactionalCollection<string> initialValues)
        {
            this._properties = new TransactionalPropertyBag(this);

            // We want to validate all properties at once, because the non-default-ness of one
            // property can be dependent upon another
            this._properties.Preparing += new EventHandler<EventArgs>(delegate { this.Validate(); });

            // Must come before OnInitialize, which reads Values through the bag to subscribe to it
            // and to seed the names.
            this._properties.Set<TransactionalCollection<string>>("Values", initialValues);

            OnInitialize();
        }

        #endregion // Constructor

        #region Validation

        ///<summary>
        /// Throws an exception if the holder is in an invalid state.
        ///</summary>
        public void Validate()
        {
        }

        #endregion  // Validation

        void OnInitialize()
        {
            this.Values.InternalCollectionChanged += new NotifyCollectionChangedEventHandler(Values_CollectionChanged);
            this._displayValues.CollectionChanged += new NotifyCollectionChangedEventHandler(_displayValues_CollectionChanged);
            // Each SID is converted inside its own try, so a SID that fails to convert is traced
            // and skipped while the rest are still listed. The Contains check keeps two SIDs that
            // map to the same name from producing duplicate names.
            foreach (string sid in this.Values)
            {
                try
                {
                    string userName = ConvUtils.ConvertSidString2Name(sid);
                    if (!this._displayValues.Contains(userName))
                    {
                        this._displayValues.Add(userName);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message + ": " + ex.Source);
                }
            }
        }

        void _displayValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (enableDisplayValuesChangedHandler)
                {
                    // Blocks Values_CollectionChanged while SIDs are added or removed below, so
                    // the mirrored edit does not come back as a second DisplayValues change.
                    enableValuesChangedHandler = false;

                    string sidString;

                    switch( e.Action )
                    {
                        case NotifyCollectionChangedAction.Add:
                            { 
                            Trace.WriteLine("_displayValues_CollectionChanged: Add");
                            foreach (string iItem in e.NewItems)
                            {
                                // For example, adding one name raises Add with that name in
                                // NewItems. The name is converted to its SID string and appended
                                // to Values only if that SID is not already there, so a repeated
                                // name leaves Values unchanged.
                                sidString = ConvUtils.ConvertName2SidString(iItem);
                                if (!this.Values.Contains(sidString))
                                {
                                    this.Values.Add(sidString);
                                }
                            }
                            break;
                            }

                        case NotifyCollectionChangedAction.Remove:
                            {
                                Trace.WriteLine("_displayValues_CollectionChanged: Remove");                            
                                // Each removed name is converted back to a SID, and names whose
                                // SID is not in Values are ignored.
                                foreach (string iItem in e.OldItems)
                                {
                                    sidString = ConvUtils.ConvertName2SidString(iItem);
                                    if (this.Values.Contains(sidString))
                                    {
                                        Trace.WriteLine("_displayValues_CollectionChanged: Removing UserName: " + iItem);
                                        this.Values.Remove(sidString);
                                    }
                                }
                                break;
                            }

                        case NotifyCollectionChangedAction.Reset:
                            {
                                Trace.WriteLine("_displayValues_CollectionChanged: Reset");                              
                                this.Values.Clear();
                                foreach (string iItem in this.Values)
                                {
                                    sidString = ConvUtils.ConvertName2SidString(iItem);
                                    this.Values.Add(sidString);
                                }
                                break;
                            }
                    }

                    enableValuesChangedHandler = true;
                }
            }
            catch( Exception ex)
            {
                // A failed conversion leaves the batch partly applied. Re-enabling the flag here
                // keeps later Values changes mirrored into DisplayValues.
                enableValuesChangedHandler = true;
                Trace.WriteLine(ex.Message + ": " + ex.Source);
            }
        }

        void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (enableValuesChangedHandler)
                {
                    // Stops _displayValues_CollectionChanged from pushing the names added or
                    // removed below back into Values.
                    enableDisplayValuesChangedHandler = false;

                    string userName;

                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            {
                                // SIDs arriving in Values are converted to names and added to
                                // DisplayValues unless already listed. An exception from a
                                // conversion stops the rest of this batch and is only traced.
                                foreach (string sid in e.NewItems)
                                {
                                    userName = ConvUtils.ConvertSidString2Name(sid);
                                    if (!this._displayValues.Contains(userName))
                                    {
                                        this._displayValues.Add(userName);
                                    }
                                }
                                break;
                            }

                        case NotifyCollectionChangedAction.Remove:
                            {
                                foreach (string sid in e.OldItems)
                                {
                                    userName = ConvUtils.ConvertSidString2Name(sid);
                                    if (this._displayValues.Contains(userName))
                                    {
                                        this._displayValues.Remove(userName);
                                    }
                                }
                                break;
                            }

                        case NotifyCollectionChangedAction.Reset:
                            {
                                // Reset carries no item lists, so DisplayValues is rebuilt from
                                // the whole current contents of Values.
                                this._displayValues.Clear();
                                foreach (string sid in this.Values)
                                {
                                    userName = ConvUtils.ConvertSidString2Name(sid);
                                    this._displayValues.Add(userName);
                                }
                                break;
                            }
                    }

                    enableDisplayValuesChangedHandler = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message + ": " + ex.Source);
            }
        }
        /// <summary>
        /// The same instance is returned every time, because the field is readonly. Binding to it
        /// keeps a UI list in step with the changes the handlers make.
        /// </summary>
        public ObservableCollection<string> DisplayValues
        {
            get { return this._displayValues; }
        }

        /// <summary>
        /// Returns true for null without changing anything, and false for a name not in
        /// DisplayValues. Setting the flag before the removal makes the removal flow into Values
        /// even if no earlier change has turned mirroring on.
        /// </summary>
        public bool RemoveUser(string userName)
        {
            if (userName == null)
            {
                // do not remove this.
                return true;
            }
            else if (this._displayValues.Contains(userName))
            {
                enableDisplayValuesChangedHandler = true;
                this._displayValues.Remove(userName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always returns true. Null is ignored and an already listed name is left alone. A new
        /// name is added to DisplayValues, and with the flag set, its SID is also added to Values.
        /// </summary>
        public bool AddUser(string userName)
        {
            if (userName == null)
            {
                return true;
            }
            else if (!this._displayValues.Contains(userName))
            {
                enableDisplayValuesChangedHandler = true;
                this._displayValues.Add(userName);
            }

            return (true);
        }
    }
}
