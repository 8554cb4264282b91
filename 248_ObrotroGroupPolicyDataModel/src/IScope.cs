/*
 * Defines a scope that can be saved and refreshed, optionally forced.
 */
namespace Obrotro.GroupPolicy.DataModel
{
    public interface IScope
    {
        void Save();
        void Refresh(bool force);
    }
}
