/*
 * Two format choices, with Xml as the default zero value.
 */
namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    public enum RsopFormat
    {
        Xml,
        Html,
    }
}
