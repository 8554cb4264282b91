/*
 * Declares grouping contracts: comparable headers tied to a property name that can expand and
 * signal changes, and objects that store such headers and look them up.
 */
using System;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.ListControls
{
    public interface IGroupHeader : IComparable
    {
        event EventHandler ExpandedChanged;
        string PropertyName { get; }
        bool IsExpanded { get; set; }
    }

    public interface ICanBeGrouped
    {
        void AddGroupHeader(IGroupHeader groupHeader);
        IGroupHeader GetGroupHeader(string propertyName);
    }
    
}
