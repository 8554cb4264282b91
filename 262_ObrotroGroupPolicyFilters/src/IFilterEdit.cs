/*
 * Exposes the filter an editor works on, as a gettable, settable property.
 */
namespace Obrotro.GroupPolicy.Filters
{
    public interface IFilterEdit
    {
        IFilter Filter { get; set; }
    }
}
