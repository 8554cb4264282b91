/*
 * A string-keyed dictionary of arbitrary values. Its constructors only forward to Dictionary,
 * covering empty, pre-sized and copied-from-another-dictionary creation.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class ObjectDictionary : Dictionary<String, Object>
    {
        #region Constructors

        public ObjectDictionary()
        {
        }

        public ObjectDictionary(Int32 initialCapacity) : base(initialCapacity)
        {
        }

        public ObjectDictionary(IDictionary<String, Object> dictionary) : base(dictionary)
        {
        }

        #endregion
    }
}
