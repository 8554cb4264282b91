/*
 * Three collision actions, with Overwrite as the default zero value.
 */
namespace Obrotro.GroupPolicy.DataModel.Templates
{
    public enum CollisionAction
    {
        Overwrite,
        CreateNewName,
        Stop
    }
}
