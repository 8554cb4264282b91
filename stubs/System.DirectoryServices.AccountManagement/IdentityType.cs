// Stand-in: how a principal is named in a lookup (System.DirectoryServices.AccountManagement).
namespace System.DirectoryServices.AccountManagement
{
    public enum IdentityType
    {
        Name = 1
    }
}
