/*
 * Orders items that each may name another item to sit before or after. It merges two lists and
 * places the items over repeated passes. Each pass appends items with no relative Id, inserts
 * items beside a relative already placed, and defers items whose relative is still pending, using
 * ItemIsRelativeToItemNotYetAdded to decide. A pass that places nothing ends the call with an
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    public static class OrderedListHelper
    {
        /// <summary>
        /// Orders a single list by merging it with an empty one; the input list is left unchanged.
        /// </summary>
        public static List<TItemType> OrderList<TItemType>(IList<TItemType> unorderedList) where TItemType : class, IOrderedListItem
        {
            var returnObj = new List<TItemType>();
            return AggregateLists(returnObj, unorderedList);
        }

        /// <summary>
        /// Example: pending [C before B, A, B after A]. Pass one defers C, appends A, then inserts
        /// B at index 1, giving [A, B]. Pass two inserts C at B's index 1, giving [A, C, B].
        /// </summary>
        public static List<TItemType> AggregateLists<TItemType>(
            IList<TItemType> firstList, IList<TItemType> secondList)
                where TItemType : class, IOrderedListItem
        {
            Logger.TraceInfo("OrderedListHelper.AggregateLists: Lists contain {0} and {1} items.", firstList.Count, secondList.Count);
            var result = new List<TItemType>();
            var notYetAdded = new List<TItemType>();
            notYetAdded.AddRange(firstList);
            notYetAdded.AddRange(secondList);
            while (notYetAdded.Count > 0) // repeat until all items have been added to the result, or we fail.
            {
                Logger.TraceInfo("  {0} items to be aggregated.", notYetAdded.Count);
                var addedThisPass = new List<TItemType>();
                foreach (var item in notYetAdded)
                {
                    Logger.TraceInfo("  Id={0}, InsertRelativeToId={1}, InsertBefore={2}", item.Id, item.InsertRelativeToId, item.InsertBefore);
                    if (string.IsNullOrEmpty(item.InsertRelativeToId))
                    {
                        result.Add(item);
                        addedThisPass.Add(item);
                        Logger.TraceInfo("  Item '{0}' appended to list.", item.Id);
                        continue;
                    }

                    // Ids are read again for each item because result grows during the pass; with
                    // duplicate Ids, IndexOf finds the first one.
                    List<string> resultIds = result.Select(x => x.Id).ToList();
                    var indexOfRelativeItem = resultIds.IndexOf(item.InsertRelativeToId);
                    if (indexOfRelativeItem == -1)
                    {
                        // A relative that is neither placed nor pending is absent, so the item is
                        // appended instead of waiting forever.
                        if (ItemIsRelativeToItemNotYetAdded(item, notYetAdded))
                        {
                            Logger.TraceInfo("  Item '{0}' cannot be added until '{1}' is added.", item.Id, item.InsertRelativeToId);
                            continue;
                        }
                        result.Add(item);
                        addedThisPass.Add(item);
                        Logger.TraceInfo("  Item appended to list (specified relative item not found).");
                        continue;
                    }

                    if (item.InsertBefore == false)
                    {
                        indexOfRelativeItem++;
                    }

                    result.Insert(indexOfRelativeItem, item);
                    addedThisPass.Add(item);
                    Logger.TraceInfo("  Item '{0}' inserted at position {1}.", item.Id, indexOfRelativeItem);
                }

                Logger.TraceInfo("  {0} items added in this pass.", addedThisPass.Count);
                // A pass that places nothing means every pending item waits on another pending
                // item, as when A is relative to B and B is relative to A.
                if (addedThisPass.Count == 0)
                {
                    throw new ArgumentException("InsertRelativeToId");
                }

                // Removal waits until after the pass because changing notYetAdded inside its own
                // foreach would throw.
                foreach (var item in addedThisPass)
                {
                    notYetAdded.Remove(item);
                }
            }

            return result;
        }

        private static bool ItemIsRelativeToItemNotYetAdded<TItemType>(
            TItemType item, IList<TItemType> itemsNotYetAdded) where TItemType : class, IOrderedListItem
        {
            // An item relative to itself never counts as waiting, so it gets appended.
            if (item.InsertRelativeToId == item.Id)
            {
                return false;
            }

            // ReSharper disable PossibleNullReferenceException
            var relativeItem = itemsNotYetAdded.FirstOrDefault(relItem => relItem.Id == item.InsertRelativeToId);
            // ReSharper restore PossibleNullReferenceException

            return relativeItem != default(TItemType); // If an item with the indicated Id still needs to be added, return true.
        }
    }
}
