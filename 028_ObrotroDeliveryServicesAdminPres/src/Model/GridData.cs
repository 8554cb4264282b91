/*
 * Defines two types: a row snapshot of display strings, and a named column of string values. The
 * column also carries ordering data (Id, InsertRelativeToId, InsertBefore) through
 * IOrderedListItem. When IsIdentifier is set, the column rejects values it already holds. Values
 * are kept private, but GetValues hands out the live list itself.
 */
using System.Collections.Generic;
using Logging = Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    public class GridItemsViewModel
    {
        private readonly List<string> displayPropertyValues = new List<string>();

        /// <summary>
        /// Copies the given values into its own list, so later changes to the source sequence do
        /// not alter the row.
        /// </summary>
        internal GridItemsViewModel(IEnumerable<string> displayPropertyValues)
        {
            this.displayPropertyValues.AddRange(displayPropertyValues);
        }

        public List<string> DisplayPropertyValues
        {
            get { return displayPropertyValues; }
        }

        /// <summary>
        /// Reads the final element, so a row with no values throws when this is read.
        /// </summary>
        public string LastPropertyValue
        {
            get
            {
                return displayPropertyValues[displayPropertyValues.Count - 1];
            }
        }
    }

    public class GridColumnViewModel : Interfaces.IOrderedListItem
    {
        #region Constructors

        /// <summary>
        /// A null or empty id is only logged; the column is still created with that id.
        /// </summary>
        public GridColumnViewModel(string columnID)
        {
            if (string.IsNullOrEmpty(columnID))
            {
                Logging.Logger.TraceInfo("GridColumnViewModel: ColumnId was not specified. Cannot do the ordering");
            }
            Id = columnID;
            Values = new List<string>();
            IsIdentifier = false;
        }

        #endregion


        #region Properties

        internal bool IsIdentifier { get; set; }
        public string Name { get; set; }

        private List<string> Values { get; set; }

        #endregion

        #region IOrderedListItem members

        /// <summary>
        /// Id property. To get unique id for the custom class
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Id of element after which the item will be inserted.
        /// </summary>
        public string InsertRelativeToId { get; set; }

        /// <summary>
        /// Element to be inserted before or after the item specified in the insertRelativeTo Property.
        /// </summary>
        public bool InsertBefore { get; set; }

        #endregion

        #region Public Methods

        public void AddValue(string columnValue)
        {
            Logging.Logger.TraceInfo("AddValue called: {0}", columnValue);
            var addColumValue = true;

            // Uniqueness is enforced only while IsIdentifier is true. For example, if an
            // identifier column holds "x", AddValue("x") logs the earlier position and adds
            // nothing. Values added before the flag was set are not rechecked.
            if(IsIdentifier)
            {
                var index = Values.FindIndex(colValue => colValue.Equals(columnValue));
                if(index >= 0)
                {
                    Logging.Logger.TraceInfo("Cannot insert duplicate value in identifier column. Item already found at '{0}'", index);
                    addColumValue = false;
                }   
            }

            if(addColumValue)
            {
                Values.Add(columnValue);
            }
        }

        /// <summary>
        /// Replaces the whole contents: the current values are cleared, then each new value goes
        /// through AddValue, so an identifier column drops repeats within the input. A null
        /// argument leaves the existing values untouched.
        /// </summary>
        public void AddValues(List<string> values)
        {
            if (values == null)
            {
                return;
            }

            Values.Clear();

            foreach(var val in values)
            {
               AddValue(val);
            }
        }

        public void ClearValues()
        {
            Values.Clear();
        }
        
        /// <summary>
        /// Returns null past the end. A negative index is not checked here, so it reaches the list
        /// indexer.
        /// </summary>
        public string GetValueAt(int index)
        {
            if (index >= Values.Count)
            {
                Logging.Logger.TraceInfo("Count of Column values is '{0}', Invalid index provided '{1}'.", Values.Count, index);
                return null;
            }

            return Values[index];
        }


        /// <summary>
        /// Returns the backing list itself, not a copy, so a caller that changes it changes this
        /// column.
        /// </summary>
        public List<string> GetValues()
        {
            return Values;
        }

        /// <summary>
        /// Returns the first exact match, or -1 when the value is absent, null or empty.
        /// </summary>
        public int IndexOf(string columnValue)
        {
            if (string.IsNullOrEmpty(columnValue))
            {
                return -1;
            }

            Logging.Logger.TraceInfo("IndexOf called: {0}", columnValue);
            return Values.FindIndex(colValue => colValue.Equals(columnValue));
        }

        public int ValuesCount
        {
            get
            {
                return Values.Count;
            }
        }
        #endregion
    }
}
