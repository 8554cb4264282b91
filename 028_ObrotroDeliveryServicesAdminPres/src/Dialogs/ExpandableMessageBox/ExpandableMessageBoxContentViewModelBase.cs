namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    using System.Collections.Generic;

    /// <summary>
    /// Content of an expandable message box: the names of its own properties to show always and
    /// those to show when expanded, with the titles of their columns. ExpandableMessageBoxViewModel
    /// reads the named properties, and their display names, by reflection.
    /// </summary>
    public abstract class ExpandableMessageBoxContentViewModelBase
    {
        public abstract IList<string> FixedContentPropertyNames { get; }

        public abstract IList<string> ExpandableContentPropertyNames { get; }

        public bool ShowFixedContentTitles { get; set; }

        public string FixedContentKeyTitle { get; set; }

        public string FixedContentValueTitle { get; set; }

        public bool ShowExpandableContentTitles { get; set; }

        public string ExpandableContentKeyTitle { get; set; }

        public string ExpandableContentValueTitle { get; set; }
    }
}
