namespace Obrotro.DeliveryServices.Admin.Presentation.Interfaces
{
    /// <summary>
    /// An item that OrderedListHelper places relative to another item of the list by its Id.
    /// </summary>
    public interface IOrderedListItem
    {
        /// <summary>
        /// Gets the id that other items name to be placed relative to this one.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the id of the item to place this one next to; null or empty appends it.
        /// </summary>
        string InsertRelativeToId { get; }

        /// <summary>
        /// Gets whether the item goes before, rather than after, the item it names.
        /// </summary>
        bool InsertBefore { get; }
    }
}
