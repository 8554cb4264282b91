namespace Obrotro.Console.CommonControls
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Obrotro.Console.CommonControls.ListSynchronizer;

    /// <summary>
    /// Tab control that asks TabValidator before leaving the current tab, can mirror DirectTabItems
    /// into its tabs, and keeps EnabledItemsCount in step with the number of tabs that are not
    /// Collapsed.
    /// </summary>
    public class ObrotroTabControl : TabControl, IDisposable
    {
        public ObrotroTabControl()
        {
            // Loaded can fire more than once; the handler acts only on the first call.
            Loaded += ObrotroTabControlLoaded;
            // The CollectionChanged hook is what picks up tabs added after construction, so it has
            // to be in place before any tabs arrive.
            ListenToItemChanges();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Selection changes before load are not validated; _currentTab just follows them.
            if (!IsLoaded)
            {
                if (SelectedIndex >= 0)
                {
                    _currentTab = SelectedIndex;
                }
                return;
            }

            // The flag is set only while ResetSelectedTabAndValidate writes SelectedIndex itself,
            // so those writes never start another validation.
            if (!_updatingSelection)
            {
                if (TabValidator != null)
                {
                    var selectedIndex = SelectedIndex;
                    // Selecting the tab already recorded as current needs no validation.
                    if (selectedIndex != _currentTab)
                    {
                        ResetSelectedTabAndValidate(selectedIndex);
                    }
                }
            }
        }

        /// <summary>
        /// This method schedules a task to reset Selected tab to current tab.
        /// When this task is executed, it validates the current tab and if it 
        /// is OK, then it sets the selected tab to actually selected tab.
        /// </summary>
        private void ResetSelectedTabAndValidate(int newTab)
        {
            // The work is queued on the dispatcher rather than done inside the SelectionChanged
            // call. The selection first snaps back to the old tab, so a rejected switch leaves the
            // user on it. Only an accepted switch moves both _currentTab and SelectedIndex to the
            // new tab.
            Dispatcher.BeginInvoke(() =>
            {
                _updatingSelection = true;

                // Each SelectedIndex write is wrapped in _updatingSelection so OnSelectionChanged
                // ignores it.
                SelectedIndex = _currentTab;

                _updatingSelection = false;

                // Validate the current tab
                if (TabValidator.ValidateTab(this, new TabValidationEventArgs(_currentTab, newTab)))
                {
                    _currentTab = newTab;

                    _updatingSelection = true;

                    SelectedIndex = newTab;

                    _updatingSelection = false;
                }
            });
        }

        /// <summary>
        /// Determines whether to show splitter as the left border of this tab control
        /// </summary>
        public static bool GetShowSplitter(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowSplitterProperty);
        }

        /// <summary>
        /// Determines whether to show splitter as the left border of this tab control
        /// </summary>
        public static void SetShowSplitter(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowSplitterProperty, value);
        }

        /// <summary>
        /// Determines whether to show splitter as the left border of this tab control
        /// </summary>
        public static readonly DependencyProperty ShowSplitterProperty =
            DependencyProperty.RegisterAttached("ShowSplitter", typeof(bool), typeof(ObrotroTabControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Allows binding items directly rather than through HTC.ItemsSource.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be writable for binding")]
        public IList DirectTabItems
        {
            get { return (IList)GetValue(DirectTabItemsProperty); }
            set { SetValue(DirectTabItemsProperty, value); }
        }

        /// <summary>
        /// Allows binding items directly rather than through HTC.ItemsSource.
        /// </summary>
        public static readonly DependencyProperty DirectTabItemsProperty =
            DependencyProperty.Register("DirectTabItems",
            typeof(IList), typeof(ObrotroTabControl), new UIPropertyMetadata(null,
            (d, e) =>
            {
                var tabControl = d as ObrotroTabControl;
                if (tabControl == null)
                {
                    // The callback is static, so the instance comes from d. Any other owner type
                    // is rejected.
                    throw new ArgumentException("d has to be of type ObrotroTabControl", "d");
                }

                tabControl.DirectTabItemsChanged(e);
            }));

        /// <summary>
        /// The number of enabled tab-items in this tab control.
        /// </summary>
        public int EnabledItemsCount
        {
            get { return (int)GetValue(EnabledItemsCountProperty); }
            set { SetValue(EnabledItemsCountProperty, value); }
        }

        /// <summary>
        /// The number of enabled tab-items in this tab control.
        /// </summary>
        public static readonly DependencyProperty EnabledItemsCountProperty =
            DependencyProperty.Register("EnabledItemsCount", typeof(int), typeof(ObrotroTabControl), new UIPropertyMetadata(0));

        /// <summary>
        /// Determines whether tab-controls children are binding to the tab's IsEnabled dependency-property.
        /// </summary>
        public bool BindsToIsEnabled
        {
            get { return (bool)GetValue(BindsToIsEnabledProperty); }
            set { SetValue(BindsToIsEnabledProperty, value); }
        }

        /// <summary>
        /// Determines whether tab-controls children are binding to the tab's IsEnabled dependency-property.
        /// </summary>
        public static readonly DependencyProperty BindsToIsEnabledProperty =
            DependencyProperty.Register("BindsToIsEnabled", typeof(bool), typeof(ObrotroTabControl), new UIPropertyMetadata(false));
        
        /// <summary>
        /// Determines whether the HeaderPanel (stackpanel containing the tabs) will be hidden if there is only one Tab.
        /// </summary>
        public bool HideHeaderPanelIfOneTab
        {
            get { return (bool)GetValue(HideHeaderPanelIfOneTabProperty); }
            set { SetValue(HideHeaderPanelIfOneTabProperty, value); }
        }

        /// <summary>
        /// Determines whether the HeaderPanel (stackpanel containing the tabs) will be hidden if there is only one Tab.
        /// </summary>
        public static readonly DependencyProperty HideHeaderPanelIfOneTabProperty =
            DependencyProperty.Register("HideHeaderPanelIfOneTab", typeof(bool), typeof(ObrotroTabControl), new UIPropertyMetadata(false));



        private void DirectTabItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Tabs from the previous list are dropped before the old synchronizer stops.
            Items.Clear();

            if (e.OldValue != null && _collectionSynchronizer != null)
            {
                _collectionSynchronizer.Stop();
                _collectionSynchronizer = null;
            }

            // Before the first Loaded, only the value is stored; ObrotroTabControlLoaded builds
            // the synchronizer later.
            if (e.NewValue != null && _tabControlLoaded)
            {
                CreateCollectionSynchronizer();
            }
        }

        private void ListenToItemChanges()
        {
            foreach (TabItem item in Items)
            {
                item.IsEnabledChanged += TabItemChanged;
                VisibilityDescriptor.AddValueChanged(item, TabItemVisibilityChanged);
            }
            var itemsCollection = Items as INotifyCollectionChanged;
            if (itemsCollection != null)
            {
                itemsCollection.CollectionChanged += ItemsCollectionChanged;
            }
        }

        private void CreateCollectionSynchronizer()
        {
            // The first callback always throws, so Items must not be edited directly while the
            // control is synchronized. The second callback wraps each source object in a new tab.
            _collectionSynchronizer = new CollectionSynchronizer(Items, DirectTabItems, o =>
            {
                throw new InvalidOperationException("Items is readonly, use DirectTabItems instead");
            }, o => CreateTabItem(this, o), false);
        }

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Every entry in Items must be a TabItem; the cast throws otherwise.
                foreach (TabItem item in e.OldItems)
                {
                    item.IsEnabledChanged -= TabItemChanged;
                    VisibilityDescriptor.RemoveValueChanged(item, TabItemVisibilityChanged);
                }
            }
            if (e.NewItems != null)
            {
                foreach (TabItem item in e.NewItems)
                {
                    item.IsEnabledChanged += TabItemChanged;
                    VisibilityDescriptor.AddValueChanged(item, TabItemVisibilityChanged);
                }
            }
            // Recount after every add or remove so EnabledItemsCount follows the tab list.
            UpdateTabEnabledItemsCount();
        }

        private void TabItemChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any IsEnabled change triggers a recount, as does a Visibility change (below). The
            // count itself is based only on Visibility.
            UpdateTabEnabledItemsCount();
        }

        private static readonly DependencyPropertyDescriptor VisibilityDescriptor =
            DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(TabItem));

        private void TabItemVisibilityChanged(object sender, EventArgs e)
        {
            UpdateTabEnabledItemsCount();
        }

        private void ObrotroTabControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!_tabControlLoaded)
            {
                _tabControlLoaded = true;

                if (DirectTabItems != null)
                {
                    CreateCollectionSynchronizer();
                    // With a bound list and no selection, the first tab is selected.
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = 0;
                    }
                }
            }
        }

        private static TabItem CreateTabItem(ObrotroTabControl tabControl, object o)
        {
            // default to creating a Obrotro tab item
            var item = (TabItem)tabControl.GetContainerForItemOverride();
            item.Content = o;
            item.DataContext = o;
            return item;
        }

        private void UpdateTabEnabledItemsCount()
        {
            // Setting EnabledItemsCount can set off bindings that change tabs again. The flag
            // drops those nested recounts.
            if (_countingEnableVisableTabs)
                return;
            _countingEnableVisableTabs = true;
            // Hidden tabs still count; only Collapsed ones are excluded. Example: 3 tabs with one
            // Collapsed gives 2.
            EnabledItemsCount = Items.Cast<TabItem>().Count(tabItem => tabItem.Visibility != Visibility.Collapsed);
            _countingEnableVisableTabs = false;
        }

        public int EnabledVisibleTabCount
        {
            get { return (int)GetValue(EnabledVisibleTabCountProperty); }
            set { SetValue(EnabledVisibleTabCountProperty, value); }
        }

        public static readonly DependencyProperty EnabledVisibleTabCountProperty =
            DependencyProperty.Register("EnabledVisibleTabCount", typeof(int), typeof(ObrotroTabControl), new UIPropertyMetadata(0));

        #region Store Header As Attached Property
        /// <summary>
        /// Helper for setting Header attached property.
        /// </summary>
        /// <param name="obj">UIElement to which to attach Header property</param>
        /// <param name="value">Header property value.</param>
        public static void SetHeader(DependencyObject obj, object value)
        {
            obj.SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Helper for getting Header attached property from UIElement.
        /// </summary>
        /// <param name="obj">UIElement to read Header property from.</param>
        /// <returns>Header property value.</returns>
        public static object GetHeader(DependencyObject obj)
        {
            return obj.GetValue(HeaderProperty);
        }

        /// <summary>
        /// Header property; placeholder for Header for ObrotroTabControl.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof(object), typeof(ObrotroTabControl), new UIPropertyMetadata(null));

     
        #endregion

        #region TabStripBackground

        /// <summary>
        /// Helper for setting TabStripBackround attached property.
        /// </summary>
        /// <param name="obj">UIElement to which to attach TabStripBackground property</param>
        /// <param name="value">TabStripBackground property value.</param>
        public static void SetTabStripBackground(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(TabStripBackgroundProperty, value);
        }

        /// <summary>
        /// Helper for getting TabStripBackgroundProperty attached property from UIElement.
        /// </summary>
        /// <param name="obj">UIElement to read TabStripBackround property from.</param>
        /// <returns>TabStripBackround property value.</returns>
        public static FrameworkElement GetTabStripBackground(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(TabStripBackgroundProperty);
        }

        /// <summary>
        /// TabStripBackground property; placeholder for TabStripBackground for ObrotroTabControl.
        /// </summary>
        public static readonly DependencyProperty TabStripBackgroundProperty =
            DependencyProperty.RegisterAttached("TabStripBackground", typeof(FrameworkElement), typeof(ObrotroTabControl), new UIPropertyMetadata(null));
        #endregion

        #region TabValidator

        /// <summary>
        /// This validator corresponds to the current tab. If it validates the current tab (TabValidator.ValidateTab()), then tab
        /// selection changes, else it remains on the current page.
        /// To clear previous tab's data, this is the best place.
        /// 
        /// Note 1: This should handle any exceptions that may arise in the validations.
        /// Note 2: This delegate is always called from the UI thread.
        /// </summary>
        public ITabValidator TabValidator
        {
            get { return (ITabValidator)GetValue(TabValidatorProperty); }
            set { SetValue(TabValidatorProperty, value); }
        }

        /// <summary>
        /// This dependency property identifies the <see cref="TabValidator"/> property.
        /// </summary>
        public static readonly DependencyProperty TabValidatorProperty =
            DependencyProperty.Register("TabValidator", typeof(ITabValidator), typeof(ObrotroTabControl),
                                        new UIPropertyMetadata(null));

        #endregion
       

        /// <summary>
        /// The CurrentTabViewProperty defines which tabItem are used
        /// </summary>
        public object CurrentTabView
        {
            get { return GetValue(CurrentTabViewProperty); }
            set { SetValue(CurrentTabViewProperty, value); }
        }

        public static readonly DependencyProperty CurrentTabViewProperty =
            DependencyProperty.Register("CurrentTabView", typeof (object), typeof (ObrotroTabControl), new PropertyMetadata(null));

        private CollectionSynchronizer _collectionSynchronizer;
        private bool _updatingSelection;
        /// <summary>
        /// Starts at 0 and follows the selection until load; afterwards it changes only after the
        /// validator accepts a switch.
        /// </summary>
        private int _currentTab;
        private bool _tabControlLoaded;

        #region IDisposable Members

        /// <summary>
        /// Cleanup managed resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) sets _disposed, so calling Dispose again does nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free managed resources when called by a public dispose method.
        /// GC (object finalize) does not call this version of dispose.
        /// </summary>
        /// <param name="disposing">true when called via public dispose method</param>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The synchronizer is disposed only on an explicit Dispose; the finalizer path
                    // leaves it alone.
                    if (_collectionSynchronizer != null)
                    {
                        _collectionSynchronizer.Dispose();
                    }

                    // The descriptor holds its handlers strongly, so they are released here.
                    foreach (TabItem item in Items)
                    {
                        VisibilityDescriptor.RemoveValueChanged(item, TabItemVisibilityChanged);
                    }
                }

                _disposed = true;
            }
        }

        #endregion

        private bool _disposed;
        private bool _countingEnableVisableTabs;

        /// <summary>
        /// This is a backup Finalizer to call Dispose in case the developer
        /// does not call Dispose.  This can only help in the reliability of the 
        /// application if done right.  See the MSDN for more information.
        /// </summary>
        ~ObrotroTabControl()
        {
            // Call dispose with false so it can differentiate between
            // GC and a user calling Dispose()
            Dispose(false);
        }
    }
}
