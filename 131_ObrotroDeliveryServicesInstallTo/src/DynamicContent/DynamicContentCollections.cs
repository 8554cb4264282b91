/*
 * Keeps two parallel lists for shadow text elements: AllItems holds the shadow objects, and
 * VisibleItems holds the WPF elements that the owner handed in as the visible collection.
 * TextElementCollection adds range adding and insertion relative to a sibling. Both insert methods
 * look up the sibling's position with FindIndexFor, then write the inner element into VisibleItems
 * and the shadow into AllItems. BlockCollection fixes the element types to blocks and reads its
 * first and last block straight from the visible WPF collection.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;


namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    /// <summary>
    ///    This is a collection of shadow TextElements
    /// </summary>
    public abstract class TextElementCollection<TDynamicTextElement, TTextElement> : DynamicCollection<System.Windows.Documents.TextElement, TTextElement, System.Windows.Documents.TextElementCollection<TTextElement>, TDynamicTextElement>
        where TDynamicTextElement : TextElement, IDynamicContent<System.Windows.Documents.TextElement>
        where TTextElement : System.Windows.Documents.TextElement
    {
        /// <summary>
        /// The base constructor runs before this check, so an owner of the wrong type is rejected
        /// only after the base has been set up with it. Accepted owners are a shadow TextElement or
        /// the shadow FlowDocument.
        /// </summary>
        internal TextElementCollection(DependencyObject owner, bool isOwnerParent, System.Windows.Documents.TextElementCollection<TTextElement> visibleCollection)
            : base(owner, isOwnerParent, visibleCollection)
        {
            if (!(owner is DynamicContent.TextElement) && !(owner is DynamicContent.FlowDocument))
                throw new ArgumentException("Must be derived from either a DynamicContent.TextElement or from DynamicContent.FlowDocument", "owner");
        }

        /// <summary>
        /// Adds items one at a time through this collection's own IList.Add, so each takes the same
        /// path as a single add. If one item fails, the items before it stay added.
        /// </summary>
        public void AddRange(System.Collections.IEnumerable range)
        {
            if (range == null)
                throw new ArgumentNullException("range");

            foreach (var item in range)
            {
                ((System.Collections.IList)this).Add(item);
            }
        }

        public void InsertAfter(TDynamicTextElement previousSibling, TDynamicTextElement newItem)
        {
            if (previousSibling == null)
                throw new ArgumentNullException("previousSibling");
            if (newItem == null)
                throw new ArgumentNullException("newItem");

            if (!Contains(previousSibling))
                throw new ArgumentException("previousSibling does not belong to this collection.");

            if (newItem.Parent != null)
                throw new ArgumentException("newItem is already an item in another tree.");

            int visibleIndex, allIndex;
            // FindIndexFor reports the sibling's position in both lists. If it returns false,
            // nothing is inserted and no exception is raised.
            bool foundIndex = FindIndexFor(previousSibling, out allIndex, out visibleIndex);

            if (foundIndex)
            {
                // Puts the new shadow one past its sibling in AllItems; for example, a sibling at
                // 5 gives the new item position 6.
                allIndex++;
                // The visible offset is 1 for both a visible and a hidden sibling. Example: a
                // hidden sibling reported at visible index 3 puts the new inner element at index
                // 4.
                visibleIndex += 1;

                ((System.Collections.IList)VisibleItems).Insert(visibleIndex, newItem.InnerContentElement);
                ((System.Collections.IList)AllItems).Insert(allIndex, newItem);
            }
        }

        /// <summary>
        /// Here membership is judged by comparing Parent with this collection's Parent, not by
        /// Contains.
        /// </summary>
        public void InsertBefore(TDynamicTextElement nextSibling, TDynamicTextElement newItem)
        {
            if (nextSibling == null)
                throw new ArgumentNullException("nextSibling");
            if (newItem == null)
                throw new ArgumentNullException("newItem");
            if (nextSibling.Parent != Parent)
                throw new ArgumentException("nextSibling does not belong to this collection.");
            if (newItem.Parent != null)
                throw new ArgumentException("newItem is already an item in another tree.");

            int visibleIndex, allIndex;
            bool foundIndex = FindIndexFor(nextSibling, out allIndex, out visibleIndex);

            if (foundIndex)
            {
                // allIndex is left as found, so the new shadow takes the sibling's slot in
                // AllItems and pushes the sibling on by one. For a visible sibling at visible
                // index 3, the new inner element goes in at 3, ahead of it. For a hidden sibling
                // reported at 3, the insert moves to 4.
                if (!nextSibling.IsVisible)
                    visibleIndex++;

                ((System.Collections.IList)VisibleItems).Insert(visibleIndex, newItem.InnerContentElement);
                ((System.Collections.IList)AllItems).Insert(allIndex, newItem);
            }
        }
    }

    /// <summary>
    /// A shadowed BlockCollection, an anonymous container for blocks.
    /// </summary>
    public class BlockCollection : TextElementCollection<DynamicContent.Block, System.Windows.Documents.Block>
    {
        internal BlockCollection(DependencyObject owner, bool isOwnerParent, System.Windows.Documents.TextElementCollection<System.Windows.Documents.Block> blockCollection)
            : base(owner, isOwnerParent, blockCollection)
        {
        }

        /// <summary>
        /// Returns WPF blocks from the visible collection, not shadow Blocks, so FirstBlock and
        /// LastBlock come from what VisibleItems holds.
        /// </summary>
        private System.Windows.Documents.BlockCollection InnerBlockCollection
        {
            get
            {
                return VisibleItems as System.Windows.Documents.BlockCollection;
            }
        }

        /// <summary>Gets the first block within the collection.</summary>
        /// <returns>The first block within the collection.</returns>
        public System.Windows.Documents.Block FirstBlock
        {
            get
            {
                return InnerBlockCollection.FirstBlock;
            }
        }

        /// <summary>Gets the last block within the collection.</summary>
        /// <returns>The last block within the collection.</returns>
        public System.Windows.Documents.Block LastBlock
        {
            get
            {
                return InnerBlockCollection.LastBlock;
            }
        }
    }
}
