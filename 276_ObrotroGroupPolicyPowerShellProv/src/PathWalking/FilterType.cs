/*
 * Groups the nodes of a filter collection that share one filter attribute, forming a path level
 * between the collection and its nodes. Nodes is recomputed from the parent collection on every
 * access. As a result, Count enumerates the collection again each time and reflects later changes.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;

using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System;

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    public class FilterType
    {
        internal FilterType(FilterAttribute attr, FilterCollection parent)
        {
            Attribute = attr;

            ParentCollection = parent;
        }

        #region Properties
        public String Name { get { return Attribute.Name; } }

        public int Count { get { return Nodes.Count(); } }
        #endregion

        #region internal


        internal IEnumerable<FilterNode> Nodes { get { return ParentCollection.Where(n => n.Attribute == Attribute); } }

        internal FilterAttribute Attribute { get; private set; }

        internal FilterCollection ParentCollection { get; private set; }

        #endregion
    }
}
