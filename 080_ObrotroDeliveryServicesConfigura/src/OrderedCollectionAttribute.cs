/*
 * A marker attribute with no data that can be placed at most once on a class.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OrderedCollectionAttribute : Attribute
    {
        #region Constructors

        public OrderedCollectionAttribute()
        {
        }

        #endregion
    }
}
