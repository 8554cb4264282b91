/*
 * Computer or User section, with Computer as the default zero value.
 */
namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    public enum RsopSection
    {
        Computer,
        User,
    }
}
