using System;
using System.ComponentModel;


namespace Obrotro.Console.Common
{
    /// <summary>
    /// This class defines a sorting criterion: a property to sort by, and the list sort direction.
    /// </summary>
    public sealed class SortCriteria : ICloneable
    {
        /// <summary>
        /// Constructs a fresh SortCriteria object.
        /// </summary>
        public SortCriteria(string property, ListSortDirection direction)
        {
            // Neither argument is checked; a null property name is stored as given.
            Property = property;
            SortDirection = direction;
        }

        /// <summary>
        /// The name of the property to sort by.
        /// </summary>
        public string Property { get; private set; }

        /// <summary>
        /// The sorting direction to use.
        /// </summary>
        public ListSortDirection SortDirection { get; private set; }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        public object Clone()
        {
            // A shallow copy is enough: both members are a string and an enum, and their setters
            // are private.
            return MemberwiseClone();
        }
    }
}
