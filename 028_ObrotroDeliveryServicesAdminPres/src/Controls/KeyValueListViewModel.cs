/*
 * Holds an ordered list of key/value rows, together with column titles and font weights, and
 * raises PropertyChanged whenever any of them changes. Every AddItem overload ends in the
 * five-argument one, which appends a row and signals "Items". UpdateItem replaces the first row
 * with a matching key in place, RemoveItem drops the first match, and Clear empties the list. The
 * Items getter traces every row and returns a fresh ObservableCollection copy, so bindings see
 * edits only when an "Items" notification makes them read the property again.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Diagnostics.CodeAnalysis;
   using System.Windows;
   using Obrotro.DeliveryServices.Admin.Utils.Logging;
   using Logger = Obrotro.DeliveryServices.Admin.Utils.Logging.Logger;
   
   public class KeyValueListViewModel : INotifyPropertyChanged
   {
      #region Fields

      private string keyTitle;
      private string valueTitle;
      private bool showColumnTitles;
      private FontWeight keyFontWeight = FontWeights.Normal;
      private FontWeight valueFontWeight = FontWeights.Normal;
      /// <summary>
      /// Private backing list in insertion order; duplicate keys are allowed and it is never handed
      /// out directly.
      /// </summary>
      private readonly List<KeyValueListItem>  items = new List<KeyValueListItem>();

      #endregion

      #region Properties
      
      public string KeyTitle
      {
         get
         {
            return keyTitle;
         }
         set
         {
            // Comparing first means setting the same text again raises no event.
            if (keyTitle != value)
            {
               keyTitle = value;
               InvokePropertyChanged("KeyTitle");
            }
         }
      }

      public string ValueTitle
      {
         get
         {
            return valueTitle;
         }
         set
         {
            if (valueTitle != value)
            {
               valueTitle = value;
               InvokePropertyChanged("ValueTitle");
            }
         }
      }

      public bool ShowColumnTitles
      {
         get
         {
            return showColumnTitles;
         }
         set
         {
            if (showColumnTitles != value)
            {
               showColumnTitles = value;
               InvokePropertyChanged("ShowColumnTitles");
            }
         }
      }

      public FontWeight KeyFontWeight
      {
         get
         {
            return keyFontWeight;
         }
         set
         {
            if (keyFontWeight != value)
            {
               keyFontWeight = value;
               InvokePropertyChanged("KeyFontWeight");
            }
         }
      }

      public FontWeight ValueFontWeight
      {
         get
         {
            return valueFontWeight;
         }
         set
         {
            if (valueFontWeight != value)
            {
               valueFontWeight = value;
               InvokePropertyChanged("ValueFontWeight");
            }
         }
      }

      public void AddItem(KeyValueListItem item)
      {
         // A null item is ignored without an error or notification.
         if (item != null)
         {
            // Only the item's fields are used; a new row is built, so the passed instance itself
            // is not stored.
            AddItem(item.Key, item.Value, item.IsSelectable, item.InsertRelativeToId, item.InsertBefore);
         }
      }

      public void AddItem(string key, string value)
      {
         // Defaults: not selectable, no relative id and insertBefore false.
         AddItem(key, value, false);
      }

      public void AddItem(string key, string value, bool isSelectable)
      {
         AddItem(key, value, isSelectable, null, false);
      }

      public void AddItem(string key, string value, bool isSelectable, string insertRelativeToId)
      {
         AddItem(key, value, isSelectable, insertRelativeToId, false);
      }

      public void AddItem(string key, string value, bool isSelectable, string insertRelativeToId, bool insertBefore)
      {
         // The row is always appended at the end; insertRelativeToId and insertBefore are only
         // stored on the new row and don't change its position here.
         items.Add(new KeyValueListItem(key, value, isSelectable, insertRelativeToId, insertBefore));
         InvokePropertyChanged("Items");
      }

      public void UpdateItem(string key, string value)
      {
         UpdateItem(key, value, false);
      }

      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive: Uses predicate instead of direct collection check")]
      public void UpdateItem(string key, string value, bool isSelectable)
      {
         // Only the first row with this key counts; with two "A" rows, the second stays untouched.
         // An unknown key changes nothing and raises no event.
         var index = items.FindIndex(0, item => item.Key == key);
         if (index > -1)
         {
            items.RemoveAt(index);
            // Reinserting at the same index keeps the row's position. The new row is built from
            // key, value and isSelectable only, so the old row's other settings are not carried
            // over.
            items.Insert(index, new KeyValueListItem(key, value, isSelectable));
            InvokePropertyChanged("Items");
         }
      }

      public void RemoveItem(string key)
      {
         // Find returns the first matching row, or null if no key matches, in which case nothing
         // happens.
         var itemToRemove = items.Find(item => item.Key == key);
         if (itemToRemove != null)
         {
            items.Remove(itemToRemove);
            InvokePropertyChanged("Items");
         }
      }

      public void Clear()
      {
         // Raises "Items" even when the list was already empty.
         items.Clear();
         InvokePropertyChanged("Items");
      }

      public ObservableCollection<KeyValueListItem> Items
      {
         get
         {
            // Runs on every read, and bindings read again after each "Items" notification, so
            // trace volume grows with the row count.
            Logger.TraceInfo("Listing Items - Begin");
            foreach (var item in items)
            {
               Logger.TraceInfo(item.ToString());
            }
            Logger.TraceInfo("Listing Items - Ends");
            // A new copy is made on each read; changes made to the returned collection never reach
            // the backing list.
            return new ObservableCollection<KeyValueListItem>(items);
         }
      }

      #endregion

      #region INotifyPropertyChanged Members

      /// <summary>
      /// Event fired when property value changes. 
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Invokes the property changed events.
      /// </summary>
      /// <param name="propertyName">Name of the property.</param>
      protected void InvokePropertyChanged([Localizable(false)] string propertyName)
      {
         // Copying the handler first keeps it from becoming null between the check and the call if
         // the last subscriber detaches in between.
         var local = PropertyChanged;
         if (local != null)
         {
            local(this, new PropertyChangedEventArgs(propertyName));
         }
      }

      #endregion
   }
}
