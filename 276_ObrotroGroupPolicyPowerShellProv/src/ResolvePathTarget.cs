/*
 * Internal two-value enum choosing which kind of object path resolution targets.
 */
namespace Obrotro.GroupPolicy.PowerShellProvider
{
    internal enum ResolvePathTarget
    {
        ModelObject,
        ExternalObject
    }
}
