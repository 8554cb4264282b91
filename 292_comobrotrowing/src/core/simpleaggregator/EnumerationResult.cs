/*
 * Holds what one enumeration returns: the resources found, a query status and any exception
 * raised.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.simpleaggregator
{
    public class EnumerationResult
    {
        public EnumerationResult()
        {
            // The list starts empty, not null, until the setter replaces it.
            this.FarmResources = new List<Resource>();
        }

        /// <summary>
        /// Gets or sets the farm resources.
        /// </summary>
        public List<Resource> FarmResources { get; set; }
        public QueryStatus Status { get; set; }
        public Exception Error { get; set; }
    }
}
