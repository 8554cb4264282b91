namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// The add, edit, remove list under the name that most views use for it; it takes the look of
    /// AddEditRemoveListView.
    /// </summary>
    public class AddEditRemoveList : AddEditRemoveListView
    {
    }
}
