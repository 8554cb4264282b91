using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    [UsedImplicitly(ImplicitUseKindFlags.Access, ImplicitUseTargetFlags.WithMembers)]
    public class WizardPageBase : UserControl, IOrderedListItem
    {
        /// <summary>
        /// The counter is shared by every page in the process, so default ids keep rising across
        /// wizards, for example Page1, Page2, Page3.
        /// </summary>
        private static int pageCount;

        public WizardPageBase()
        {
            Id = GenerateDefaultPageName();
        }

        /// <summary>
        /// Use this constructor when the page must be found by GetPageIndex, for example with the
        /// id "SummaryPage" or "ErrorPage".
        /// </summary>
        public WizardPageBase(string id)
        {
            Id = id;
        }

        public WizardDialogControl WizardWindow { get; set; }

        public string Id { get; private set; }

        /// <summary>
        /// Specifies the relative wizard page where this wizard page will be inserted. If empty, this page will be 
        /// added at the end of the wizard page list.
        /// </summary>
        public string InsertRelativeToId { get; set; }

        /// <summary>
        /// Specifies if this wizard page will be inserted before or after the relative page id. Default is true 
        /// (inserted before).
        /// </summary>
        public bool InsertBefore { get; set; }

        [Localizable(false)]
        private static string GenerateDefaultPageName()
        {
            pageCount++;
            return string.Format("Page{0}", pageCount);
        }
    }

    /// <summary>
    /// Used by unit tests to track which wizard pages have been added.
    /// </summary>
    public sealed class WizardPageDummy : WizardPageBase
    {
        
    }
}
