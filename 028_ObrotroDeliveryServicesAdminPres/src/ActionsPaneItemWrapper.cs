/*
 * Pairs an actions-pane item with a string id and optional placement data, meaning the id of
 * another item to insert next to and whether to go before it. It exposes all four as read-only
 * properties set once in the constructor.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation
{
    public class ActionsPaneItemWrapper : IOrderedListItem
    {
        /// <summary>
        /// Gives a null relative id and false, so the wrapper carries no placement hint.
        /// </summary>
        public ActionsPaneItemWrapper(string id, ActionsPaneItem actionsPaneItem) : this(id, actionsPaneItem, null, false)
        {
        }

        public ActionsPaneItemWrapper(string id, ActionsPaneItem actionsPaneItem, string insertRelativeToId, bool insertBefore)
        {
            Id = id;
            ActionsPaneItem = actionsPaneItem;
            InsertRelativeToId = insertRelativeToId;
            InsertBefore = insertBefore;
        }

        public String Id { get; private set; }

        public ActionsPaneItem ActionsPaneItem { get; private set; }

        public String InsertRelativeToId { get; private set; }

        public Boolean InsertBefore { get; private set; }
    }
}
