/*
 * Two access gateway connection types, pinned to values 0 and 1.
 */
namespace Obrotro.GroupPolicy.Filters
{
    public enum AccessControlConnectionType
    {
        WithAccessGateway = 0,
        WithoutAccessGateway = 1,
    }
}
