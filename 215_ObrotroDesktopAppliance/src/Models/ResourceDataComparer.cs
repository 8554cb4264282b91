/*
 * Sorts ResourceData by Name with a current-culture, case-insensitive comparison, so "alpha" and
 * "Alpha" compare equal.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// Orders desktops by name.
    /// </summary>
    public class ResourceDataComparer : IComparer<ResourceData>
    {
        public int Compare(ResourceData x, ResourceData y)
        {
            return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
